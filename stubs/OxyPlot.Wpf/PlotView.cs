// Stand-in for OxyPlot.Wpf (not served here): PlotView, a plain control that draws its PlotModel
// with the model's own rendering (axes, series, annotations, legend) on the WPF drawing context.
// No zoom, pan or tracker: the axes show the range the model gives them.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;

[assembly: XmlnsDefinition("http://oxyplot.org/wpf", "OxyPlot.Wpf")]

namespace OxyPlot.Wpf
{
    /// <summary>
    /// Shows the Model; draws it again when the model changes or the model is invalidated
    /// (PlotModel.InvalidatePlot).
    /// </summary>
    public class PlotView : Control, IPlotView
    {
        public static readonly DependencyProperty ModelProperty = DependencyProperty.Register(
            "Model", typeof(PlotModel), typeof(PlotView),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender, OnModelChanged));

        public PlotModel Model
        {
            get { return (PlotModel)GetValue(ModelProperty); }
            set { SetValue(ModelProperty, value); }
        }

        /// <summary>
        /// The model tells its view when it is invalidated. The last view to show a model gets
        /// it, as the Caliburn stand-in makes a new view each time a model is shown.
        /// </summary>
        static void OnModelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PlotModel old = e.OldValue as PlotModel;
            if (old != null && old.PlotView == d)
                ((IPlotModel)old).AttachPlotView(null);
            IPlotModel model = e.NewValue as IPlotModel;
            if (model != null)
            {
                // Detaching first lets a model move to this view from any other, whereas in
                // OxyPlot, attaching a model that another view still holds throws.
                model.AttachPlotView(null);
                model.AttachPlotView((PlotView)d);
            }
        }

        /// <summary>
        /// Returns every axis to its full range and draws again.
        /// </summary>
        public void ResetAllAxes()
        {
            Model?.ResetAllAxes();
            InvalidateVisual();
        }

        /// <summary>
        /// Updates the model's data and axes and draws it over the whole control.
        /// </summary>
        protected override void OnRender(DrawingContext drawingContext)
        {
            PlotModel model = Model;
            if (model == null || ActualWidth <= 0 || ActualHeight <= 0)
                return;
            // Data is updated on every render, whereas OxyPlot updates it only when asked to.
            lock (model.SyncRoot)
            {
                ((IPlotModel)model).Update(true);
                ((IPlotModel)model).Render(new RenderContext(drawingContext, this), new OxyRect(0, 0, ActualWidth, ActualHeight));
            }
        }

        public void InvalidatePlot(bool updateData = true)
        {
            // updateData is ignored, and the redraw is queued on the dispatcher.
            Dispatcher.BeginInvoke(new Action(InvalidateVisual));
        }

        PlotModel IPlotView.ActualModel
        {
            get { return Model; }
        }

        Model IView.ActualModel
        {
            get { return Model; }
        }

        IController IView.ActualController
        {
            // No controller, so there is no mouse or keyboard interaction, whereas OxyPlot's
            // PlotView falls back to a default PlotController.
            get { return null; }
        }

        OxyRect IView.ClientArea
        {
            get { return new OxyRect(0, 0, ActualWidth, ActualHeight); }
        }

        void IPlotView.HideTracker()
        {
        }

        void IPlotView.ShowTracker(TrackerHitResult trackerHitResult)
        {
        }

        /// <summary>
        /// Does nothing here, whereas OxyPlot's PlotView puts the text on the clipboard.
        /// </summary>
        void IPlotView.SetClipboardText(string text)
        {
        }

        void IView.SetCursorType(CursorType cursorType)
        {
        }

        void IView.HideZoomRectangle()
        {
        }

        void IView.ShowZoomRectangle(OxyRect rectangle)
        {
        }

        /// <summary>
        /// Draws OxyPlot's lines, polygons and texts on a WPF drawing context.
        /// </summary>
        class RenderContext : RenderContextBase
        {
            private readonly DrawingContext context;
            private readonly Visual visual;
            private int clipCount;

            public RenderContext(DrawingContext context, Visual visual)
            {
                this.context = context;
                this.visual = visual;
                RendersToScreen = true;
            }

            public override int ClipCount
            {
                get { return clipCount; }
            }

            public override void DrawLine(IList<ScreenPoint> points, OxyColor stroke, double thickness, EdgeRenderingMode edgeRenderingMode, double[] dashArray, LineJoin lineJoin)
            {
                // The edge rendering mode and line join are ignored here, unlike in OxyPlot's own
                // renderers.
                Draw(points, OxyColors.Undefined, stroke, thickness, dashArray, false);
            }

            public override void DrawPolygon(IList<ScreenPoint> points, OxyColor fill, OxyColor stroke, double thickness, EdgeRenderingMode edgeRenderingMode, double[] dashArray, LineJoin lineJoin)
            {
                Draw(points, fill, stroke, thickness, dashArray, true);
            }

            void Draw(IList<ScreenPoint> points, OxyColor fill, OxyColor stroke, double thickness, double[] dashArray, bool closed)
            {
                if (points.Count < 2)
                    return;
                StreamGeometry geometry = new StreamGeometry();
                using (StreamGeometryContext figure = geometry.Open())
                {
                    figure.BeginFigure(ToPoint(points[0]), closed, closed);
                    figure.PolyLineTo(points.Skip(1).Select(ToPoint).ToList(), true, false);
                }
                Pen pen = null;
                if (stroke.IsVisible() && thickness > 0)
                {
                    pen = new Pen(ToBrush(stroke), thickness);
                    // WPF counts dashes in pen widths, OxyPlot in pixels.
                    if (dashArray != null)
                        pen.DashStyle = new DashStyle(dashArray.Select(d => d / thickness), 0);
                }
                context.DrawGeometry(fill.IsVisible() ? ToBrush(fill) : null, pen, geometry);
            }

            public override void DrawText(ScreenPoint p, string text, OxyColor fill, string fontFamily, double fontSize, double fontWeight, double rotation, HorizontalAlignment halign, VerticalAlignment valign, OxySize? maxSize)
            {
                if (string.IsNullOrEmpty(text))
                    return;
                // maxSize is ignored, so text is never clipped to it, unlike in OxyPlot's
                // renderers.
                FormattedText formatted = Format(text, fontFamily, fontSize, fontWeight, ToBrush(fill));
                double dx = halign == OxyPlot.HorizontalAlignment.Center ? -formatted.Width / 2 : halign == OxyPlot.HorizontalAlignment.Right ? -formatted.Width : 0;
                double dy = valign == OxyPlot.VerticalAlignment.Middle ? -formatted.Height / 2 : valign == OxyPlot.VerticalAlignment.Bottom ? -formatted.Height : 0;
                context.PushTransform(new RotateTransform(rotation, p.X, p.Y));
                context.DrawText(formatted, new Point(p.X + dx, p.Y + dy));
                context.Pop();
            }

            public override OxySize MeasureText(string text, string fontFamily, double fontSize, double fontWeight)
            {
                if (string.IsNullOrEmpty(text))
                    return OxySize.Empty;
                FormattedText formatted = Format(text, fontFamily, fontSize, fontWeight, Brushes.Black);
                return new OxySize(formatted.Width, formatted.Height);
            }

            FormattedText Format(string text, string fontFamily, double fontSize, double fontWeight, Brush brush)
            {
                Typeface typeface = new Typeface(new FontFamily(fontFamily ?? "Segoe UI"), System.Windows.FontStyles.Normal,
                    fontWeight >= 700 ? System.Windows.FontWeights.Bold : System.Windows.FontWeights.Normal, FontStretches.Normal);
                return new FormattedText(text, CultureInfo.CurrentCulture, FlowDirection.LeftToRight, typeface, fontSize, brush,
                    VisualTreeHelper.GetDpi(visual).PixelsPerDip);
            }

            public override void PushClip(OxyRect clippingRectangle)
            {
                context.PushClip(new RectangleGeometry(new Rect(clippingRectangle.Left, clippingRectangle.Top, clippingRectangle.Width, clippingRectangle.Height)));
                clipCount++;
            }

            public override void PopClip()
            {
                context.Pop();
                clipCount--;
            }

            static Point ToPoint(ScreenPoint point)
            {
                return new Point(point.X, point.Y);
            }

            static Brush ToBrush(OxyColor color)
            {
                return new SolidColorBrush(Color.FromArgb(color.A, color.R, color.G, color.B));
            }
        }
    }
}
