/*
 * Factory methods that give every chart the same OxyPlot look: white text on a transparent
 * background, a horizontal legend above the plot, and axes without lines, ticks, zoom or pan.
 * Callers build a model with CreateModel and add a series and axes from the other factories.
 * CreateStepValue can size the value-axis steps. Each call returns a new object, so changing one
 * chart doesn't affect another.
 */
using Dinghy.Common.Swipeable;
using Dinghy.Interfaces;
using Dinghy.Pages.Partials;
using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Series;
using OxyPlot.Xamarin.Forms;
using System;
using static OxyPlot.Axes.CategoryAxis;

namespace Dinghy.Helpers {
    public class OxyPlotHelpers {

        /**
         * Default PlotModel set as we want
         */
        public static PlotModel CreateModel() {
            // The legend sits outside the plot area at the top left, laid out in one row, with its
            // border and background invisible.
            return new PlotModel() {
                DefaultFontSize = 10,
                TextColor = OxyColors.White,
                Background = OxyColors.Transparent,
                LegendMargin = 25,
                LegendPlacement = LegendPlacement.Outside,
                LegendPosition = LegendPosition.TopLeft,
                LegendOrientation = LegendOrientation.Horizontal,
                LegendBorderThickness = 0,
                LegendBorder = OxyColors.Transparent,
                LegendBackground = OxyColors.Transparent,
                PlotAreaBorderColor = OxyColors.Transparent,
                DefaultFont = "Flama-Regular.otf"
            };
        }

        /**
         * PlotModel that takes a SwipeEventReceiver
         */
        public static SwipeablePlotModel CreateModel(ISwipeEventReceiver SwipeEventReceiver) {
            // Same settings as the plain overload plus the receiver that gets the plot's swipe
            // events. A change to the shared look has to be made in both overloads.
            return new SwipeablePlotModel {
                DefaultFontSize = 10,
                TextColor = OxyColors.White,
                Background = OxyColors.Transparent,
                LegendMargin = 25,
                LegendPlacement = LegendPlacement.Outside,
                LegendPosition = LegendPosition.TopLeft,
                LegendOrientation = LegendOrientation.Horizontal,
                LegendBorderThickness = 0,
                LegendBorder = OxyColors.Transparent,
                LegendBackground = OxyColors.Transparent,
                PlotAreaBorderColor = OxyColors.Transparent,
                DefaultFont = "Flama-Regular.otf",
                SwipeEventReceiver = SwipeEventReceiver,
            };
        }

        /**
         * Default ColumnSeries with transparent border
         */
        public static ColumnSeries CreateColumnSeries() {
            // White filled columns 40 units wide, with no outline.
            return new ColumnSeries() {
                StrokeColor = OxyColors.Transparent,
                StrokeThickness = 0,
                FillColor = OxyColors.White,
                ColumnWidth = 40,
                ToolTip = "hei",
            };
        }

        /**
         * Default TwoColorAreaSeries
         */
        public static TwoColorAreaSeries CreateTwoColorAreaSeries() {
            // White area with no outline stroke.
            return new TwoColorAreaSeries() {
                Color = OxyColors.White,
                StrokeThickness = 0
            };
        }

        /**
         * Default LineSeries
         */
        public static LineSeries CreateLineSeries() {
            // MarkerSize 0 hides the circle markers even though a marker type and fill are set.
            return new LineSeries() {
                Color = DinghyColors.GraphLightBlue.ToOxyColor(),
                Background = OxyColors.Transparent,
                MarkerType = MarkerType.Circle,
                MarkerSize = 0,
                MarkerFill = DinghyColors.GraphLightBlue.ToOxyColor()
            };
        }

        /**
         * Default CategoryAxis
         */
        public static CategoryAxis CreateCategoryAxis() {
            // Bottom category axis with every line and gridline colour transparent, so only the
            // labels show.
            return new CategoryAxis() {
                Position = AxisPosition.Bottom,
                AxislineColor = OxyColors.Transparent,
                ExtraGridlineColor = OxyColors.Transparent,
                MajorGridlineColor = OxyColors.Transparent,
                MinorGridlineColor = OxyColors.Transparent,
                MinorTicklineColor = OxyColors.Transparent,
                TicklineColor = OxyColors.Transparent,
                IsZoomEnabled = false,
                IsPanEnabled = false
            };
        }

        /**
         * Default Linear Axis
         */
        public static LinearAxis CreateLinearAxis() {
            // Right-hand value axis that never shows values below zero. It has no padding below
            // and 6 per cent padding above the range, and cropped gridlines every 25 units. Labels
            // read as the value followed by kr, so 50 becomes "50 kr".
            return new LinearAxis() {
                ToolTip = "hei1",
                Position = AxisPosition.Right,
                MinimumPadding = 0.00,
                MaximumPadding = 0.06,
                AbsoluteMinimum = 0,
                AxislineColor = OxyColors.Transparent,
                CropGridlines = true,
                MajorGridlineColor = OxyColor.Parse("#40FFFFFF"),
                MajorGridlineStyle = LineStyle.Solid,
                MajorStep = 25,
                LabelFormatter = d => string.Format("{0} kr", d),
                TicklineColor = OxyColors.Transparent,
                IsZoomEnabled = false,
                IsPanEnabled = false
            };
        }

        /// <summary>
        /// Divides the maximum into maxSteps parts and floors the result when that gives at least
        /// 1, otherwise rounds it to one decimal. With four steps, 130 gives 32.5 and then 32. 2
        /// gives 0.5, which floors to 0 and so stays 0.5, and 0 gives 0.
        /// </summary>
        public static double CreateStepValue(double maxValue, int maxSteps) {
            double res = maxValue / maxSteps;
            return Math.Floor(res) > 0 ? Math.Floor(res) : Math.Round(res, 1);
        }

        /// <summary>
        /// Uses four steps.
        /// </summary>
        public static double CreateStepValue(double maxValue) {
            return CreateStepValue(maxValue, 4);
        }
    }
}
