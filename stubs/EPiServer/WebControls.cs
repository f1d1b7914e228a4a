// Stand-in for the EPiServer CMS 5 host: the property controls that show a property on a template
// or edit it in edit mode, the <EPiServer:Property> control that places them, and ParseValidator.
using System;
using System.Globalization;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using EPiServer.Core;

namespace EPiServer.Web.PropertyControls
{
    /// <summary>
    /// Shows its property as text (RenderType.Default) or as a text box (RenderType.Edit), and on
    /// ApplyEditChanges stores what was typed. Derived controls replace CreateChildControls.
    /// ToString gives the property value as text.
    /// </summary>
    public class PropertyDataControl : WebControl, IPropertyControl
    {
        private WebControl _attributeSourceControl;

        public PropertyData PropertyData { get; set; }
        public RenderType RenderType { get; set; }

        /// <summary>The control whose attributes configure the rendering (the Property tag that placed this control).</summary>
        public WebControl AttributeSourceControl
        {
            get { return _attributeSourceControl ?? this; }
            set { _attributeSourceControl = value; }
        }

        /// <summary>The text box of the edit mode, named after the property.</summary>
        protected TextBox EditControl { get; private set; }

        public virtual void ApplyEditChanges()
        {
            EnsureChildControls();
            if (EditControl != null)
                SetValue(EditControl.Text);
        }

        protected void SetValue(object value)
        {
            PropertyData.Value = value;
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            EnsureChildControls();
        }

        protected override void CreateChildControls()
        {
            if (RenderType == RenderType.Edit)
            {
                EditControl = new TextBox();
                EditControl.ID = PropertyData.Name;
                EditControl.Text = ToString();
                Controls.Add(EditControl);
            }
            else
            {
                Controls.Add(new LiteralControl(HttpUtility.HtmlEncode(ToString())));
            }
        }

        protected override HtmlTextWriterTag TagKey
        {
            get { return HtmlTextWriterTag.Span; }
        }

        public override string ToString()
        {
            return PropertyData == null ? "" : PropertyData.ToString();
        }
    }

    public class PropertyStringControl : PropertyDataControl { }

    public class PropertyNumberControl : PropertyDataControl { }

    /// <summary>Edits the text in a multi-line box, and shows it unencoded, as the HTML it holds.</summary>
    public class PropertyLongStringControl : PropertyDataControl
    {
        protected override void CreateChildControls()
        {
            if (RenderType == RenderType.Edit)
            {
                base.CreateChildControls();
                EditControl.TextMode = TextBoxMode.MultiLine;
            }
            else
            {
                Controls.Add(new LiteralControl(ToString()));
            }
        }
    }
}

namespace EPiServer.Web.WebControls
{
    using EPiServer.Web.PropertyControls;

    /// <summary>
    /// Places the control of the named property of the current page (PageBase.CurrentPage), in
    /// view or edit mode. Its own attributes reach the property control through
    /// AttributeSourceControl.
    /// </summary>
    public class Property : WebControl
    {
        /// <summary>The control placed for the property; null when the page lacks it.</summary>
        private IPropertyControl _propertyControl;

        public string PropertyName { get; set; }
        public RenderType RenderType { get; set; }

        public void ApplyEditChanges()
        {
            EnsureChildControls();
            if (_propertyControl != null)
                _propertyControl.ApplyEditChanges();
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            EnsureChildControls();
        }

        protected override void CreateChildControls()
        {
            PageData page = Page is PageBase ? ((PageBase)Page).CurrentPage : null;
            PropertyData property = page == null ? null : page.Property[PropertyName];
            if (property == null)
                return;
            _propertyControl = property.CreatePropertyControl();
            _propertyControl.PropertyData = property;
            _propertyControl.RenderType = RenderType;
            PropertyDataControl dataControl = _propertyControl as PropertyDataControl;
            if (dataControl != null)
                dataControl.AttributeSourceControl = this;
            Controls.Add((Control)_propertyControl);
        }

        protected override HtmlTextWriterTag TagKey
        {
            get { return HtmlTextWriterTag.Span; }
        }
    }

    /// <summary>Valid when the text of its control is empty or a whole number.</summary>
    public class ParseValidator : BaseValidator
    {
        public ParseValidator()
        {
            ErrorMessage = "*";
            Display = ValidatorDisplay.Dynamic;
        }

        protected override bool EvaluateIsValid()
        {
            string text = GetControlValidationValue(ControlToValidate);
            int number;
            return string.IsNullOrEmpty(text) || int.TryParse(text.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out number);
        }
    }
}
