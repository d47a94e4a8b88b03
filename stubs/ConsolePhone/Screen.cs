// Stand-in for the phone (Xamarin.Forms' platform and renderers are not rebuilt): the screen as text, the page stack and every visible element with text, numbering what a user can act on.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using OxyPlot.Axes;
using OxyPlot.Series;
using OxyPlot.Xamarin.Forms;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace ConsolePhone
{
    public static partial class Phone
    {
        private static readonly List<Element> _targets = new List<Element>();
        private static readonly HashSet<VisualElement> _openable = new HashSet<VisualElement>();
        /// <summary>A picker or date picker whose dialog Focus() opened (as the platform's renderers do), shown until chosen.</summary>
        internal static VisualElement Dialog;

        /// <summary>The screen as it is now (no settling): page stack, tabs, elements, open alerts.</summary>
        public static string Screen()
        {
            _targets.Clear();
            var text = new StringBuilder();
            var app = Application.Current;
            if (app?.MainPage == null) return "(no page)\n";
            text.Append("page: ").AppendLine(Describe(app.MainPage));
            foreach (var modal in app.MainPage.Navigation.ModalStack) text.Append("modal: ").AppendLine(Describe(modal));
            foreach (var popup in PopupNavigation.PopupStack) text.Append("popup: ").AppendLine(Describe(popup));
            var chain = Chain(PopupNavigation.PopupStack.Count > 0 ? PopupNavigation.PopupStack[PopupNavigation.PopupStack.Count - 1] : TopPage());
            foreach (var tabs in chain.OfType<TabbedPage>())
                text.Append("tabs: ").AppendLine(string.Join("  ", tabs.Children.Select(tab =>
                    $"{Number(tab)} {TabTitle(tab)}{(tab == tabs.CurrentPage ? " (current)" : "")}").ToList()));
            foreach (var carousel in chain.OfType<CarouselPage>())
                text.AppendLine($"carousel: page {carousel.Children.IndexOf(carousel.CurrentPage) + 1} of {carousel.Children.Count}");
            var shown = chain[chain.Count - 1];
            if (shown.Parent is NavigationPage nav && NavigationPage.GetHasNavigationBar(shown))
                text.AppendLine($"title: {shown.Title}{(nav.Navigation.NavigationStack.Count > 1 && NavigationPage.GetHasBackButton(shown) ? " (back)" : "")}");
            text.AppendLine("---");
            Walk(shown, text, "");
            if (Dialog != null && Page(Dialog) == shown)
                text.Append("dialog: ").Append(Number(Dialog)).Append(' ').AppendLine(Line(Dialog));
            foreach (var alert in Alerts)
                text.AppendLine($"ALERT {alert.Title}: {OneLine(alert.Message)} [{string.Join("/", new[] { alert.Accept, alert.Cancel }.Where(b => b != null))}]");
            return text.ToString();
        }

        private static string Number(Element element)
        {
            _targets.Add(element);
            return $"[{_targets.Count}]";
        }

        private static string TabTitle(Page tab) =>
            !string.IsNullOrEmpty(tab.Title) ? tab.Title : (tab as NavigationPage)?.RootPage?.Title ?? tab.GetType().Name;

        private static string Describe(Page page)
        {
            if (page == null) return "(none)";
            var name = page.GetType().Name + (string.IsNullOrEmpty(page.Title) || page is NavigationPage ? "" : $" \"{page.Title}\"");
            switch (page)
            {
                case NavigationPage nav: return $"{name}[{string.Join(" > ", nav.Navigation.NavigationStack.Select(Describe))}]";
                case TabbedPage tabs: return $"{name} tab {tabs.Children.IndexOf(tabs.CurrentPage) + 1}/{tabs.Children.Count}: " + Describe(tabs.CurrentPage);
                case CarouselPage carousel: return $"{name} page {carousel.Children.IndexOf(carousel.CurrentPage) + 1}/{carousel.Children.Count}: " + Describe(carousel.CurrentPage);
                default: return name;
            }
        }

        private static Page Page(Element element) => element as Page ?? (element.Parent == null ? null : Page(element.Parent));

        private static void Walk(Element element, StringBuilder text, string indent)
        {
            if ((element is Picker || element is DatePicker) && _openable.Add((VisualElement)element))
                ((VisualElement)element).FocusChangeRequested += (sender, e) => { if (e.Focus) { Dialog = (VisualElement)sender; e.Result = true; } };
            if (element is VisualElement visual && (!visual.IsVisible || visual.Opacity <= 0)) return;
            var gestures = (element as View)?.GestureRecognizers ?? (IList<IGestureRecognizer>)Array.Empty<IGestureRecognizer>();
            var tap = gestures.OfType<TapGestureRecognizer>().Any();
            var swipe = gestures.OfType<SwipeGestureRecognizer>().Any();
            var line = Line(element);
            var acts = tap || swipe || element is Button || element is InputView || element is Picker || element is DatePicker || element is PlotView;
            var number = acts ? Number(element) + " " : "";
            var more = (tap ? " (tap)" : "") + (swipe ? " (swipe)" : "") + (element is VisualElement v && !v.IsEnabled && acts ? " (disabled)" : "");
            if (line != null)
                text.Append(indent).Append(number).Append(line).AppendLine(more);
            if (element is PlotView plot) Plot(plot, text, indent + "  ");
            var inner = line == null && acts ? new StringBuilder() : text;
            IEnumerable<Element> children = element.LogicalChildren;
            if (element is Grid) children = children.OrderBy(Grid.GetRow).ThenBy(Grid.GetColumn);
            foreach (var child in children.ToList()) Walk(child, inner, line == null && acts ? indent + "  " : indent);
            if (inner == text) return;
            if (inner.Length == 0) _targets.RemoveAt(_targets.Count - 1); // a tap area that shows nothing
            else text.Append(indent).Append(number).Append(element.GetType().Name).AppendLine(more + ":").Append(inner);
        }

        private static string Line(Element element)
        {
            switch (element)
            {
                case Label label:
                    var text = label.FormattedText != null ? string.Concat(label.FormattedText.Spans.Select(s => s.Text)) : label.Text;
                    return string.IsNullOrEmpty(text) ? null : "label: " + OneLine(text);
                case Button button: return "button: " + OneLine(button.Text);
                case Entry entry: return "entry: " + Input(entry.Text, entry.Placeholder, entry.IsPassword);
                case Editor editor: return "editor: " + Input(editor.Text, editor.Placeholder, false);
                case Picker picker:
                    var items = string.Join(", ", picker.Items.Select((item, i) => $"{i}:{item}"));
                    return $"picker: {(picker.SelectedIndex >= 0 && picker.SelectedIndex < picker.Items.Count ? picker.Items[picker.SelectedIndex] : $"({picker.Title})")}; items: {items}";
                case DatePicker date: return "date: " + date.Date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
                case Image image:
                    var source = image.Source switch { null => null, FileImageSource f => f.File, UriImageSource u => u.Uri?.ToString(), var s => s.GetType().Name };
                    return source == null ? null : "image: " + source;
                case ActivityIndicator busy: return busy.IsRunning ? "activity: running" : null;
                case PlotView plot: return "plot:" + (string.IsNullOrEmpty(plot.Model?.Title) ? "" : " " + plot.Model.Title);
                default: return null;
            }
        }

        private static string Input(string text, string placeholder, bool password) =>
            !string.IsNullOrEmpty(text) ? (password ? new string('*', text.Length) : OneLine(text))
            : string.IsNullOrEmpty(placeholder) ? "(empty)" : $"(placeholder: {placeholder})";

        private static string OneLine(string text) => (text ?? "").Replace("\r\n", " / ").Replace("\n", " / ");

        private static string Value(double value) => value.ToString("0.##", CultureInfo.InvariantCulture);

        /// <summary>Each series' title, then each category label (or x) and value.</summary>
        private static void Plot(PlotView plot, StringBuilder text, string indent)
        {
            var model = plot.Model;
            if (model == null) return;
            var axis = model.Axes.OfType<CategoryAxis>().FirstOrDefault();
            var labels = axis == null ? null : axis.Labels.Count > 0 || axis.ItemsSource == null ? axis.Labels
                : Field(axis.ItemsSource, axis.LabelField).Select(o => Convert.ToString(o, CultureInfo.InvariantCulture)).ToList();
            // Categories without a label (the axis shows only some) print as #position, counted from 1.
            string Label(double x) => labels == null || x < 0 || x >= labels.Count ? Value(x)
                : string.IsNullOrEmpty(labels[(int)x]) ? "#" + ((int)x + 1) : labels[(int)x];
            foreach (var series in model.Series.Where(s => s.IsVisible))
            {
                IEnumerable<string> points = series switch
                {
                    ColumnSeries column when column.Items.Count > 0 || column.ItemsSource == null =>
                        column.Items.Select((item, i) => $"{Label(item.CategoryIndex >= 0 ? item.CategoryIndex : i)}: {Value(item.Value)}"),
                    ColumnSeries column => Field(column.ItemsSource, column.ValueField).Select((v, i) => $"{Label(i)}: {Value(Convert.ToDouble(v))}"),
                    DataPointSeries line => (line.Points.Count > 0 || line.ItemsSource == null ? line.Points : line.ItemsSource.OfType<OxyPlot.DataPoint>())
                        .Select(p => $"{Label(p.X)}: {Value(p.Y)}"),
                    PieSeries pie => pie.Slices.Select(s => $"{s.Label}: {Value(s.Value)}"),
                    _ => new[] { series.GetType().Name },
                };
                text.Append(indent).Append(string.IsNullOrEmpty(series.Title) ? "series: " : $"series {series.Title}: ").AppendLine(string.Join(" | ", points));
            }
        }

        private static IEnumerable<object> Field(IEnumerable items, string field) =>
            items.Cast<object>().Select(item => field == null ? item : item?.GetType().GetProperty(field)?.GetValue(item));
    }
}
