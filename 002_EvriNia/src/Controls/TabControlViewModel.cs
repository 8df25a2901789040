using System.Collections.Generic;

namespace EvriNia.Controls
{
    /// <summary>
    /// The model of a view whose tab control shows the content of each tab by its name (the
    /// view binds a tab's content to [name] and the selected tab's Tag to SelectedTab).
    /// </summary>
    public abstract class TabControlViewModel : SubscribedViewModelBase
    {
        private readonly Dictionary<string, object> _contents = new Dictionary<string, object>();
        private string _selectedTab;

        /// <summary>
        /// The content of a tab, made once when the view first shows the tab.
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

        public string SelectedTab
        {
            get { return _selectedTab; }
            set
            {
                _selectedTab = value;
                NotifyOfPropertyChange("SelectedTab");
            }
        }

        protected abstract object GetTabContent(string tabName);

        public void SwitchTab(string tabName)
        {
            SelectedTab = tabName;
        }
    }
}
