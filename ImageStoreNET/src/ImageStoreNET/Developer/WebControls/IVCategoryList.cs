using System;
using System.Collections;
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using ImageStoreNET.Developer.Core;

namespace ImageStoreNET.Developer.WebControls
{
	/// <summary>
	/// Lists the categories of a file recursively
	/// </summary>
	[ToolboxData("<{0}:IVCategoryList runat=server></{0}:IVCategoryList>")]
	[ParseChildren(ChildrenAsProperties = true)]
	public class IVCategoryList : Control, INamingContainer, IEnumerable
	{
		#region Constructors and Destructors

		public IVCategoryList()
		{
			// -1 means no file id is set. The categories then come from DataSource, or else from
			// the nearest IFileSource parent. Setting it here also keeps the unboxing getter from
			// reading a null ViewState entry.
			this.FileId = -1;
		}

		#endregion

		#region Fields

		private static readonly string FILE_ID = "_ivfileid";
		private ITemplate _itemTemplate;
		private IVCategoryCollection _categoryCollection = null;
		private object _dataSource = null;

		#endregion

		#region Properties

		/// <summary>
		/// Gets or sets the file_id.
		/// </summary>
		/// <value>The file_id.</value>
		[Bindable(true)]
		public int FileId
		{
			get
			{
				return (int) ViewState[FILE_ID];
			}
			set
			{
				ViewState[FILE_ID] = value;
			}
		}


		/// <summary>
		/// Gets or sets the data source.
		/// </summary>
		/// <value>The data source.</value>
		[Bindable(true)]
		public object DataSource
		{
			get
			{
				return this._dataSource;
			}
			set
			{
				this._dataSource = value;
			}
		}


		private IVCategoryCollection Categories
		{
			get
			{
				if (this._categoryCollection == null)
				{
					this._categoryCollection = new IVCategoryCollection();

					// The order of precedence is an explicit file id, then DataSource, then an
					// enclosing IFileSource. The result is cached until DataBind resets it.
					if (FileId != -1)
					{
						IVFileData file_Data = new IVFileData(FileId);
						this._categoryCollection = file_Data.Categories;
					}
					else if (this._dataSource != null)
					{
						// DataSource must be enumerable and hold only IVCategory items, or the
						// casts throw. The enumerator is reset afterwards so the source can be
						// read again.
						IEnumerator enumerator = ((IEnumerable) this._dataSource).GetEnumerator();
						enumerator.Reset();
						while (enumerator.MoveNext())
						{
							this._categoryCollection.Add((IVCategory) enumerator.Current);
						}
						enumerator.Reset();
					}
					else
					{
						// If there is no IFileSource between this control and the page,
						// LoadFileSource returns null and the list stays empty.
						IFileSource fileSource = LoadFileSource();
						if (fileSource != null)
							this._categoryCollection = fileSource.CurrentFile.Categories;
					}
				}
				return this._categoryCollection;
			}
		}


		/// <summary>
		/// Gets or sets the item template.
		/// </summary>
		/// <value>The item template.</value>
		[TemplateContainer(typeof (IVCategoryTemplateContainer))]
		public ITemplate ItemTemplate
		{
			get
			{
				return this._itemTemplate;
			}
			set
			{
				this._itemTemplate = value;
			}
		}

		#endregion

		#region Methods

		protected IVCategoryCollection GetCategories()
		{
			return this.Categories;
		}


		/// <summary>
		/// Renders to HtmlTextWriter
		/// </summary>
		/// <param name="writer"></param>
		protected override void Render(HtmlTextWriter writer)
		{
			this.RenderChildren(writer);
		}

		/// <summary>
		/// Creates the child controls
		/// </summary>
		protected override void CreateChildControls()
		{
			if (this._itemTemplate != null)
			{
				IVCategoryCollection categoryCollection = this.GetCategories();

				if (categoryCollection.Count > 0)
				{
					for (int i = 0; i < categoryCollection.Count; i++)
					{
						System.Web.UI.Control item = new IVCategoryTemplateContainer(categoryCollection[i]);

						this._itemTemplate.InstantiateIn(item);

						this.Controls.Add(item);
					}
				}
			}

		}

		public override void DataBind()
		{
			// Clears the cached categories first so that the rebind reads the current file id or
			// data source, then rebuilds the children and binds each item.
			this._categoryCollection = null;
			base.OnDataBinding(EventArgs.Empty);
			this.Controls.Clear();
			this.ClearChildViewState();
			this.ChildControlsCreated = false;
			this.CreateChildControls();
			this.ChildControlsCreated = true;
			this.TrackViewState();
			for (int i = 0; i < base.Controls.Count; i++)
			{
				base.Controls[i].DataBind();
			}
		}

		/// <summary>
		/// Returns the category enumerator
		/// </summary>
		/// <returns></returns>
		public IEnumerator GetEnumerator()
		{
			return this.Categories.GetEnumerator();
		}

		/// <summary>
		/// Looks up the Controls chain to find a IFileSource.
		/// </summary>
		private IFileSource LoadFileSource()
		{
			Control Parent = this.Parent;
			// The search stops at the page, so the page itself is never used as the file source.
			while (Parent != null && !Parent.Equals(this.Page))
			{
				if (Parent is IFileSource)
				{
					return ((IFileSource) Parent);
				}
				Parent = Parent.Parent;
			}
			return null;
		}

		#endregion
	}
}
