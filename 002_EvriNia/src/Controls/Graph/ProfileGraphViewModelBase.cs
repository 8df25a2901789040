using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Timers;
using alroVel;
using alroVel.Activity;
using EvriNia.Main;
using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Series;

namespace EvriNia.Controls.Graph
{
    /// <summary>
    /// A chart of an activity over its time: each IEnumerable&lt;DataPoint&gt; property XData (or
    /// X) of the model is a line, shown while its ShowX is true; power on the left axis, the others
    /// on the right one. While loaded, the chart is redrawn every second.
    /// </summary>
    public abstract class ProfileGraphViewModelBase : ViewModelBase
    {
        protected readonly dravivioActivity _activity;
        protected readonly double _ftpPower;
        protected readonly TimeAxis _time = new TimeAxis { Position = AxisPosition.Bottom };
        protected readonly Timer _timer = new Timer(1000);
        private PlotModel _model;

        protected ProfileGraphViewModelBase(dravivioActivity activity)
        {
            _activity = activity;
            _ftpPower = activity.UserFtp;
            _timer.Elapsed += (s, e) => _model?.InvalidatePlot(true);
            PropertyChanged += (s, e) => ShowSeries(e.PropertyName);
        }

        /// <summary>
        /// The top of the power axis where no power goes above it.
        /// </summary>
        protected abstract double DefaultMaxPower { get; }

        public PlotModel Model
        {
            get { return _model; }
            private set
            {
                _model = value;
                NotifyOfPropertyChange("Model");
            }
        }

        public IEnumerable<DataPoint> PowerData { get { return ReadActivityData(dravivioAttribute.Power); } }

        public IEnumerable<DataPoint> CadenceData { get { return ReadActivityData(dravivioAttribute.Cadence); } }

        /// <summary>
        /// Km/h.
        /// </summary>
        public IEnumerable<DataPoint> SpeedData { get { return ReadActivityData(dravivioAttribute.Speed).Select(p => new DataPoint(p.X, p.Y * 3.6)); } }

        public IEnumerable<DataPoint> HeartData { get { return ReadActivityData(dravivioAttribute.HeartRate); } }

        /// <summary>
        /// The attribute's recorded values at their seconds; none where it wasn't recorded.
        /// </summary>
        protected IEnumerable<DataPoint> ReadActivityData(dravivioAttribute attribute)
        {
            dravivioActivityTimeseries series = _activity.GetTimeseries(attribute);
            if (series == null)
                return Enumerable.Empty<DataPoint>();
            return series.Values.Select((value, i) => new DataPoint(TimeSpanAxis.ToDouble(TimeSpan.FromSeconds((i + 1) * series.Interval)), value))
                .Where(p => !double.IsNaN(p.Y));
        }

        protected override void DoLoad()
        {
            base.DoLoad();
            if (_model == null)
                Model = CreateModel();
            _timer.Start();
        }

        protected override void DoUnload()
        {
            _timer.Stop();
            base.DoUnload();
        }

        private PlotModel CreateModel()
        {
            PlotModel model = new PlotModel();
            model.Axes.Add(_time);
            LinearAxis power = new LinearAxis { Position = AxisPosition.Left, Key = "power", Title = "W", Minimum = 0 };
            model.Axes.Add(power);
            model.Axes.Add(new LinearAxis { Position = AxisPosition.Right, Key = "other", Minimum = 0 });
            foreach (PropertyInfo data in GetType().GetProperties().Where(p => typeof(IEnumerable<DataPoint>).IsAssignableFrom(p.PropertyType)))
            {
                IEnumerable<DataPoint> points = (IEnumerable<DataPoint>)data.GetValue(this);
                if (points == null)
                    continue;
                string name = data.Name.EndsWith("Data") ? data.Name.Substring(0, data.Name.Length - 4) : data.Name;
                LineSeries series = new LineSeries { Title = name, YAxisKey = name == "Power" || name == "Profile" ? "power" : "other" };
                series.Points.AddRange(points);
                model.Series.Add(series);
            }
            double maxPower = model.Series.OfType<LineSeries>().Where(s => s.YAxisKey == "power").SelectMany(s => s.Points).Select(p => p.Y).DefaultIfEmpty(0).Max();
            power.Maximum = Math.Max(DefaultMaxPower, maxPower) > 0 ? Math.Max(DefaultMaxPower, maxPower) : double.NaN;
            _model = model;
            foreach (Series series in model.Series)
                ShowSeries("Show" + series.Title);
            return model;
        }

        /// <summary>
        /// The line of a ShowX property that has changed is shown or hidden as it says.
        /// </summary>
        private void ShowSeries(string showProperty)
        {
            Series series = _model?.Series.FirstOrDefault(s => "Show" + s.Title == showProperty);
            PropertyInfo show = GetType().GetProperty(showProperty);
            if (series == null || show == null)
                return;
            series.IsVisible = (bool)show.GetValue(this);
            _model.InvalidatePlot(false);
        }
    }
}
