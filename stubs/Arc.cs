// Stand-in for Blend's Microsoft.Expression.Shapes.Arc (XAML namespace
// http://schemas.microsoft.com/expression/2010/drawing), which is not served here:
// a Shape that draws the ring segment from StartAngle to EndAngle (degrees, clockwise from the top)
// with the width ArcThickness, inside its layout box.
using System;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Shapes;

[assembly: XmlnsDefinition("http://schemas.microsoft.com/expression/2010/drawing", "Microsoft.Expression.Shapes")]

namespace Microsoft.Expression.Shapes
{
    public class Arc : Shape
    {
        public static readonly DependencyProperty StartAngleProperty = DependencyProperty.Register("StartAngle", typeof(double), typeof(Arc),
            new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsRender));
        public static readonly DependencyProperty EndAngleProperty = DependencyProperty.Register("EndAngle", typeof(double), typeof(Arc),
            new FrameworkPropertyMetadata(90.0, FrameworkPropertyMetadataOptions.AffectsRender));
        /// <summary>
        /// ArcThickness is always taken in pixels here, while Blend's Arc also has
        /// ArcThicknessUnit, which can set the thickness as a percentage instead.
        /// </summary>
        public static readonly DependencyProperty ArcThicknessProperty = DependencyProperty.Register("ArcThickness", typeof(double), typeof(Arc),
            new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsRender));

        public double StartAngle { get { return (double)GetValue(StartAngleProperty); } set { SetValue(StartAngleProperty, value); } }
        public double EndAngle { get { return (double)GetValue(EndAngleProperty); } set { SetValue(EndAngleProperty, value); } }
        public double ArcThickness { get { return (double)GetValue(ArcThicknessProperty); } set { SetValue(ArcThicknessProperty, value); } }

        protected override Geometry DefiningGeometry
        {
            get
            {
                double width = ActualWidth, height = ActualHeight;
                double sweep = Math.Max(-359.99, Math.Min(359.99, EndAngle - StartAngle));
                if (width <= 0 || height <= 0 || sweep == 0)
                    return Geometry.Empty;
                double inner = Math.Max(0, Math.Min(ArcThickness, Math.Min(width, height) / 2));
                Size outerSize = new Size(width / 2, height / 2);
                Size innerSize = new Size(Math.Max(0, width / 2 - inner), Math.Max(0, height / 2 - inner));
                bool large = Math.Abs(sweep) > 180;
                SweepDirection forward = sweep > 0 ? SweepDirection.Clockwise : SweepDirection.Counterclockwise;
                SweepDirection back = sweep > 0 ? SweepDirection.Counterclockwise : SweepDirection.Clockwise;

                StreamGeometry geometry = new StreamGeometry();
                using (StreamGeometryContext context = geometry.Open())
                {
                    context.BeginFigure(PointAt(StartAngle, outerSize), true, inner > 0);
                    context.ArcTo(PointAt(EndAngle, outerSize), outerSize, 0, large, forward, true, false);
                    if (inner > 0)
                    {
                        context.LineTo(PointAt(EndAngle, innerSize), true, false);
                        context.ArcTo(PointAt(StartAngle, innerSize), innerSize, 0, large, back, true, false);
                    }
                }
                geometry.Freeze();
                return geometry;
            }
        }

        private Point PointAt(double angle, Size radius)
        {
            double radians = (angle - 90) * Math.PI / 180;
            return new Point(ActualWidth / 2 + radius.Width * Math.Cos(radians), ActualHeight / 2 + radius.Height * Math.Sin(radians));
        }
    }
}
