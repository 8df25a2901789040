/*
 * Holds the virtual-partner search filter behind the dialog's inputs and keeps at most one sort
 * active. UserName is written into the filter without notifying, while a sort change clears the
 * other sort and calls SortChanged, which the dialog view model wires to its search.
 */
using System;
using Caliburn.Micro;
using alroVel.Route.RouteRecords;

namespace EvriNia.Routes.PreTraining.VirtualPartners
{
    public class VirtualPartnerDialogFilter : PropertyChangedBase
    {
        private readonly dravivioApiOperationGetRouteRecords.Filter _filter = new dravivioApiOperationGetRouteRecords.Filter();

        public Action SortChanged { get; set; }

        public dravivioApiOperationGetRouteRecords.Filter Filter
        {
            get { return _filter; }
        }

        public string UserName
        {
            get { return _filter.UserName; }
            set
            {
                // Blank input clears the name; any other input is trimmed and lower-cased, e.g. "
                // ABC " becomes "abc".
                if (string.IsNullOrWhiteSpace(value))
                {
                    value = null;
                }
                else
                {
                    value = value.Trim().ToLower();
                }

                if (_filter.UserName == value)
                {
                    return;
                }

                _filter.UserName = value;
            }
        }

        public bool? SortUserName
        {
            get { return _filter.SortUserName; }
            set
            {
                if (_filter.SortUserName == value)
                {
                    return;
                }

                _filter.SortUserName = value;
                NotifyOfPropertyChange(nameof(SortUserName));
                // Only a sort set to a value clears the other sort and fires SortChanged; the
                // cleared setter gets null, so it neither recurses nor fires again, e.g.
                // SortUserName = true while SortDuration is false gives exactly one search.
                if (_filter.SortUserName.HasValue)
                {
                    SortDuration = null;
                    OnSortChanged();
                }
            }
        }

        public bool? SortDuration
        {
            get { return _filter.SortDuration; }
            set
            {
                if (_filter.SortDuration == value)
                {
                    return;
                }

                _filter.SortDuration = value;
                NotifyOfPropertyChange(nameof(SortDuration));
                if (_filter.SortDuration.HasValue)
                {
                    SortUserName = null;
                    OnSortChanged();
                }
            }
        }

        private void OnSortChanged()
        {
            if (SortChanged != null)
            {
                SortChanged();
            }
        }
    }
}
