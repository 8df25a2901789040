using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls.Primitives;

namespace EvriNia.Controls
{
    /// <summary>
    /// The model of a view whose tab control, named "Tabs", shows each tab's content by its name:
    /// a tab's Tag is its name and its content is bound to [name].
    /// </summary>
    public abstract class TabControlViewModel : SubscribedViewModelBase
    {
        private readonly Dictionary<string, object> _contents = new Dictionary<string, object>();

        /// <summary>
        /// The content of a tab, made once when the view first asks for it.
        /// </summary>
        public object this[string tabName]
        {
            get
            {
                object content;
                if (!_contents.TryGetValue(tabName, out content))
                    _contents[tabName] = content = GetTabContent(tabName);
                return content;
            }
        }

        protected abstract object GetTabContent(string tabName);

        public void SwitchTab(string tabName)
        {
            Selector tabs = (Selector)((FrameworkElement)GetView()).FindName("Tabs");
            tabs.SelectedItem = tabs.Items.OfType<FrameworkElement>().First(tab => (string)tab.Tag == tabName);
        }
    }
}
