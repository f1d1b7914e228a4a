/*
 * Builds nested markup from templates over a flat album list that the base class supplies.
 * CreateChildControls fetches the albums through GetAlbums, turns them into nodes keyed by album
 * id, and links each node to its parent. It takes the first album as the root and emits the header
 * template, then an indent template, then AddNode for each child of the root, then an unindent
 * template and the footer template. AddNode recurses through the nodes and picks one of four item
 * templates for each album from whether it has children and whether it is the open album. Nothing
 * is built unless ItemTemplate is set, and SetDefaultTemplates must run before any AddNode call.
 */
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using ImageStoreNET.Developer.Core;
using System.Web.Util;

namespace ImageStoreNET.Developer.WebControls
{
    /// <summary>
    /// Renders a tree of albums using templates.
    /// </summary>
    [ToolboxData("<{0}:IVAlbumTree runat=server></{0}:IVAlbumTree>")]
    public class IVAlbumTree : IVAlbumTreeData, INamingContainer
    {
        #region fields
        /// <summary>
        /// Maps album id to its node; filled by CreateChildControls and read by AddNode, so it only
        /// holds data during and after a build.
        /// </summary>
        private Dictionary<int, AlbumTreeNode> _treeNodes = new Dictionary<int,AlbumTreeNode>();
        private ITemplate                      _itemTemplate;
        private ITemplate	                   _selectedItemTemplate;
        private ITemplate                      _expandedItemTemplate;
        private ITemplate                      _selectedExpandedItemTemplate;
        private ITemplate                      _headerTemplate;
        private ITemplate                      _footerTemplate;
        private ITemplate                      _itemHeaderTemplate;
        private ITemplate                      _itemFooterTemplate;
        private ITemplate                      _itemIndentTemplate;
        private ITemplate                      _itemUnindentTemplate;
        #endregion

        #region properties
        /// <summary>
        /// HeaderTemplate
        /// </summary>
        [TemplateContainer(typeof(IVAlbumTemplateContainer))]
        public ITemplate HeaderTemplate
        {
            get { return _headerTemplate; }
            set { _headerTemplate = value; }
        }

        /// <summary>
        /// FooterTemplate
        /// </summary>
        [TemplateContainer(typeof(IVAlbumTemplateContainer))]
        public ITemplate FooterTemplate
        {
            get { return _footerTemplate; }
            set { _footerTemplate = value; }
        }

        /// <summary>
        /// ItemTemplate
        /// </summary>
        [TemplateContainer(typeof(IVAlbumTemplateContainer))]
        public ITemplate ItemTemplate
        {
            get { return _itemTemplate; }
            set { _itemTemplate = value;	}
        }

        /// <summary>
        /// SelectedItemTemplate
        /// </summary>
        [TemplateContainer(typeof(IVAlbumTemplateContainer))]
        public ITemplate SelectedItemTemplate
        {
            get { return _selectedItemTemplate; }
            set { _selectedItemTemplate = value; }
        }

        /// <summary>
        /// ExpandedItemTemplate
        /// </summary>
        [TemplateContainer(typeof(IVAlbumTemplateContainer))]
        public ITemplate ExpandedItemTemplate
        {
            get { return _expandedItemTemplate; }
            set { _expandedItemTemplate = value; }
        }

        /// <summary>
        /// SelectedExpandedItemTemplate
        /// </summary>
        [TemplateContainer(typeof(IVAlbumTemplateContainer))]
        public ITemplate SelectedExpandedItemTemplate
        {
            get { return _selectedExpandedItemTemplate; }
            set { _selectedExpandedItemTemplate = value; }
        } 

        /// <summary>
        /// ItemHeaderTemplate
        /// </summary>
        public ITemplate ItemHeaderTemplate
        {
            get { return _itemHeaderTemplate; }
            set { _itemHeaderTemplate = value; }
        }

        /// <summary>
        /// ItemFooterTemplate
        /// </summary>
        public ITemplate ItemFooterTemplate
        {
            get { return _itemFooterTemplate; }
            set { _itemFooterTemplate = value; }
        }

        /// <summary>
        /// ItemIndent
        /// </summary>
        public ITemplate ItemIndentTemplate
        {
            get { return _itemIndentTemplate; }
            set { _itemIndentTemplate = value; }
        } 
        
        /// <summary>
        /// ItemUnindent
        /// </summary>
        public ITemplate ItemUnindentTemplate
        {
            get { return _itemUnindentTemplate; }
            set { _itemUnindentTemplate = value; }
        }

        /// <summary>
        /// TreeNodes
        /// </summary>
        private Dictionary<int, AlbumTreeNode> TreeNodes
        {
            get { return _treeNodes; }
            set { _treeNodes = value; }
        }
        #endregion

        #region protected functiones
        /// <summary>
        /// Renders the child controls.
        /// </summary>
        /// <param name="writer"></param>
        protected override void Render(HtmlTextWriter writer) 
        {
		    // Only the child controls are written, so the control adds no wrapping element of its
		    // own around the template output.
		    RenderChildren(writer); 
        }

        /// <summary>
        /// Builds the album tree from the templates, starting at the root album.
        /// </summary>
        protected override void CreateChildControls()
        {
            // Without an ItemTemplate the control builds no children and renders nothing, even if
            // other templates are set.
            if (_itemTemplate != null)
            {
                // Must run before AddNode, which calls InstantiateIn on the selected and expanded
                // templates without checking them for null.
                SetDefaultTemplates();

                IVAlbumDataCollection albums = this.GetAlbums();

                if (albums.Count == 0)
                {
                    // nothing to show
                    return;
                }

                // Clearing lets the build run again, for example from DataBind, without
                // Dictionary.Add throwing on ids left from the previous build.
                TreeNodes.Clear();

                foreach (IVAlbumData album in albums)
                {
                    AlbumTreeNode myNode = new AlbumTreeNode(album);
                    // A duplicate album id in the list makes Dictionary.Add throw an
                    // ArgumentException.
                    TreeNodes.Add(album.Id, myNode);

                    // A child is linked only if its parent was added earlier in the list. For the
                    // list 5, 7 (parent 5), 9 (parent 7) the tree is 5, 7, 9. If 9 came before 7,
                    // album 9 would never be rendered.
                    if (TreeNodes.ContainsKey(album.ParentAlbumId))
                    {
                        TreeNodes[album.ParentAlbumId].children.Add(myNode);
                    }
                }

                // The root is chosen by position, not by id or parent, so the album source must
                // put the root first.
                AlbumTreeNode rootNode = TreeNodes[albums[0].Id];

                Control templateContainer;
                if (_headerTemplate != null)
                {
                    // The header and footer templates are bound to the root album, so their
                    // bindings can show root album data.
                    templateContainer = new IVAlbumTemplateContainer(albums[0]);
                    _headerTemplate.InstantiateIn(templateContainer);
                    Controls.Add(templateContainer);
                }

                // If the root has no linked children, only the header and footer are emitted; the
                // root album itself is never rendered with an item template.
                if (rootNode.children.Count > 0)
                {
                    Control templateContainer2;
                    if (_itemIndentTemplate != null)
                    {
                        templateContainer2 = new IVAlbumTemplateContainer(rootNode.IVAlbumData);
                        _itemIndentTemplate.InstantiateIn(templateContainer2);
                        Controls.Add(templateContainer2);
                    }

                    foreach (AlbumTreeNode node in rootNode.children)
                        AddNode(node.IVAlbumData.Id);

                    if (_itemUnindentTemplate != null)
                    {
                        templateContainer2 = new IVAlbumTemplateContainer(rootNode.IVAlbumData);
                        _itemUnindentTemplate.InstantiateIn(templateContainer2);
                        Controls.Add(templateContainer2);
                    }
                }

                if (_footerTemplate != null)
                {
                    templateContainer = new IVAlbumTemplateContainer(albums[0]);
                    _footerTemplate.InstantiateIn(templateContainer);
                    Controls.Add(templateContainer);
                }
            }
        }

        /// <summary>
        /// Add a Node and its children. (recursive)
        /// </summary>
        /// <param name="albumId"></param>
        private void AddNode(int albumId)
        {

            AlbumTreeNode node = TreeNodes[albumId];

            Control templateContainer;
            if (_itemHeaderTemplate != null)
            {
                templateContainer = new IVAlbumTemplateContainer(node.IVAlbumData);
                _itemHeaderTemplate.InstantiateIn(templateContainer);
                Controls.Add(templateContainer);
            }

            Control templateContainer2 = new IVAlbumTemplateContainer(node.IVAlbumData);

            // Example with OpenAlbum 7: album 7 with children uses the selected expanded template,
            // and album 7 without children uses the selected template. Album 9 with children uses
            // the expanded template, and any other album uses the item template. Here "expanded"
            // means the node has children in the loaded list.
            if ((node.IVAlbumData.Id == this.OpenAlbum) && (node.children.Count > 0))
            {
                _selectedExpandedItemTemplate.InstantiateIn(templateContainer2);
            }
            else if (node.children.Count > 0)
            {
                _expandedItemTemplate.InstantiateIn(templateContainer2);
            }
            else if (node.IVAlbumData.Id == this.OpenAlbum)
            {
                _selectedItemTemplate.InstantiateIn(templateContainer2);
            }
            else
                _itemTemplate.InstantiateIn(templateContainer2);

            Controls.Add(templateContainer2);

            // Children are placed between the indent and unindent templates, so these templates
            // can open and close a nested list around each level.
            if (node.children.Count > 0)
            {
                if (_itemIndentTemplate != null)
                {
                    templateContainer2 = new IVAlbumTemplateContainer(node.IVAlbumData);
                    _itemIndentTemplate.InstantiateIn(templateContainer2);
                    Controls.Add(templateContainer2);
                }

                // Recursion depth equals the depth of the tree. Children are visited in the order
                // they appeared in the album list.
                foreach (AlbumTreeNode node2 in node.children)
                    AddNode(node2.IVAlbumData.Id);

                if (_itemUnindentTemplate != null)
                {
                    templateContainer2 = new IVAlbumTemplateContainer(node.IVAlbumData);
                    _itemUnindentTemplate.InstantiateIn(templateContainer2);
                    Controls.Add(templateContainer2);
                }
            }

            // The item footer comes after the item's whole subtree, so it can close markup opened
            // by the item header.
            if (_itemFooterTemplate != null)
            {
                templateContainer = new IVAlbumTemplateContainer(node.IVAlbumData);
                _itemFooterTemplate.InstantiateIn(templateContainer);
                Controls.Add(templateContainer);
            }
        }

        /// <summary>
        /// Helper function to set defaults for templates if they are not set.
        /// Meaning that we try to use the template that is closest to the one 
        /// that we desire.
        /// </summary>
        private void SetDefaultTemplates()
        {
            // setup defaults
            if (_selectedItemTemplate == null)
                _selectedItemTemplate = _itemTemplate;

            // An album with children but no ExpandedItemTemplate falls back to the plain
            // ItemTemplate.
            if (_expandedItemTemplate == null)
                _expandedItemTemplate = _itemTemplate;

            // This reads _selectedItemTemplate after the first default has been applied. That
            // makes the chain selected expanded, then selected, then item; reordering these steps
            // could leave it null.
            if (_selectedExpandedItemTemplate == null)
                _selectedExpandedItemTemplate = _selectedItemTemplate;
        }
        #endregion

        #region internal function
        /// <summary>
        /// Help class.
        /// </summary>
        private class AlbumTreeNode
        {
            /// <summary>
            /// The album this node renders; it is passed to every template container created for
            /// the node.
            /// </summary>
            public IVAlbumData IVAlbumData;
            /// <summary>
            /// Filled in CreateChildControls only with albums whose parent was already in the
            /// dictionary.
            /// </summary>
            public List<AlbumTreeNode> children = new List<AlbumTreeNode>();
            public AlbumTreeNode(IVAlbumData iVAlbumData)
            {
                IVAlbumData = iVAlbumData;
            }
        }
        #endregion
    }
}
