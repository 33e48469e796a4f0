/*
 * Chooses data templates for items. MessageTemplateSelector picks one of two templates from a
 * resource dictionary by the item's text, and ScheduleTemplateSelector returns no template.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace TalviTra.Resources.TemplateSelector
{
    public class MessageTemplateSelector : DataTemplateSelector
    {
        ResourceDictionary res;
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // The dictionary is loaded from the relative URI on the first call only and reused by
            // later calls on this selector instance.
            if (res == null)
            {
                Uri uri = new Uri(@"/MainPages/PageMessage.Resource.xaml", UriKind.Relative);
                res = (ResourceDictionary)Application.LoadComponent(uri);
            }
            // The item's ToString() is lowered and compared with the fixed text. A match selects
            // tpl_live_button; anything else, a null item included, selects tpl_msg.
            return (item?.ToString() ?? "").ToLower() == "ccc" ? (DataTemplate)res["tpl_live_button"] : (DataTemplate)res["tpl_msg"];
        }
    }

    public class ScheduleTemplateSelector : DataTemplateSelector
    {
        ResourceDictionary res;
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // Returns null for every item, so the container gets no template from this selector.
            return null;
        }
    }
}
