// Stand-in for Kendo.Mvc's builders of the widgets the web parts use (Kendo.Mvc, not served).
using System;
using System.Collections;
using System.Collections.Generic;
using Kendo.Mvc.Extensions;

namespace Kendo.Mvc.UI.Fluent {
  public class DropDownListBuilder : WidgetBuilderBase<DropDownList, DropDownListBuilder> {
    public DropDownListBuilder(DropDownList a_component) : base(a_component) {
    }

    public DropDownListBuilder DataTextField(string a_field) {
      Component.DataTextField = a_field;
      return this;
    }

    public DropDownListBuilder DataValueField(string a_field) {
      Component.DataValueField = a_field;
      return this;
    }

    /// <summary>
    /// Stores the list as given and leaves the text and value fields as they are, so a list of
    /// SelectListItem needs both set explicitly, unlike Kendo.Mvc, whose BindTo for SelectListItem
    /// lists sets them to Text and Value itself.
    /// </summary>
    public DropDownListBuilder BindTo(IEnumerable a_data) {
      Component.BindTo = a_data;
      return this;
    }

    public DropDownListBuilder Template(string a_template) {
      Component.Template = a_template;
      return this;
    }

    public DropDownListBuilder ValueTemplate(string a_template) {
      Component.ValueTemplate = a_template;
      return this;
    }

    public DropDownListBuilder Value(string a_value) {
      Component.Value = a_value;
      return this;
    }

    public DropDownListBuilder Events(Action<DropDownListEventBuilder> a_configurator) {
      a_configurator(new DropDownListEventBuilder(Component.Events));
      return this;
    }
  }

  public class DropDownListEventBuilder : EventBuilder {
    public DropDownListEventBuilder(IDictionary<string, string> a_events) : base(a_events) {
    }

    /// <summary>
    /// The handler of the change event: a JavaScript function name or function.
    /// </summary>
    public DropDownListEventBuilder Change(string a_handler) {
      Handler("change", a_handler);
      return this;
    }
  }

  public class ButtonBuilder : WidgetBuilderBase<Button, ButtonBuilder> {
    public ButtonBuilder(Button a_component) : base(a_component) {
    }

    public ButtonBuilder Icon(string a_icon) {
      Component.Icon = a_icon;
      return this;
    }

    public ButtonBuilder Content(string a_content) {
      Component.Content = a_content;
      return this;
    }

    public ButtonBuilder Events(Action<ButtonEventBuilder> a_configurator) {
      a_configurator(new ButtonEventBuilder(Component.Events));
      return this;
    }
  }

  public class ButtonEventBuilder : EventBuilder {
    public ButtonEventBuilder(IDictionary<string, string> a_events) : base(a_events) {
    }

    /// <summary>
    /// The handler of the click event: a JavaScript function name or function.
    /// </summary>
    public ButtonEventBuilder Click(string a_handler) {
      Handler("click", a_handler);
      return this;
    }
  }

  public abstract class EventBuilder {
    private readonly IDictionary<string, string> m_events;

    protected EventBuilder(IDictionary<string, string> a_events) {
      m_events = a_events;
    }

    protected void Handler(string a_name, string a_handler) => m_events[a_name] = a_handler;
  }

  public class GridCustomActionCommandBuilder<T> where T : class {
    private readonly GridCustomActionCommand<T> m_command;

    public GridCustomActionCommandBuilder(GridCustomActionCommand<T> a_command) {
      m_command = a_command;
    }

    public GridCustomActionCommandBuilder<T> Text(string a_text) {
      m_command.Text = a_text;
      return this;
    }

    /// <summary>
    /// Replaces the command's HTML attributes.
    /// </summary>
    public GridCustomActionCommandBuilder<T> HtmlAttributes(IDictionary<string, object> a_attributes) {
      m_command.HtmlAttributes = new Dictionary<string, object>(a_attributes ?? new Dictionary<string, object>());
      return this;
    }

    public GridCustomActionCommandBuilder<T> HtmlAttributes(object a_attributes) {
      var attributes = new Dictionary<string, object>();
      attributes.Merge(a_attributes);
      return HtmlAttributes(attributes);
    }
  }

  public class GridToolBarCustomCommandBuilder<T> where T : class {
    private readonly GridToolBarCustomCommand<T> m_command;

    public GridToolBarCustomCommandBuilder(GridToolBarCustomCommand<T> a_command) {
      m_command = a_command;
    }

    public GridToolBarCustomCommandBuilder<T> Text(string a_text) {
      m_command.Text = a_text;
      return this;
    }

    /// <summary>
    /// Replaces the command's HTML attributes.
    /// </summary>
    public GridToolBarCustomCommandBuilder<T> HtmlAttributes(IDictionary<string, object> a_attributes) {
      m_command.HtmlAttributes = new Dictionary<string, object>(a_attributes ?? new Dictionary<string, object>());
      return this;
    }

    public GridToolBarCustomCommandBuilder<T> HtmlAttributes(object a_attributes) {
      var attributes = new Dictionary<string, object>();
      attributes.Merge(a_attributes);
      return HtmlAttributes(attributes);
    }
  }
}
