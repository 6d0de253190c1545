// Part of the device: reads the page on top as a numbered list of items (what a user sees and can
// touch), without renderers, by walking the Xamarin.Forms element tree.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using CarouselView.FormsPlugin.Abstractions;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using InputKitRadioButton = Plugin.InputKit.Shared.Controls.RadioButton;

namespace Mileren.DeviceHost
{
    /// <summary>One numbered line of the screen.</summary>
    public class ScreenItem
    {
        /// <summary>1-based, as printed.</summary>
        public int Number { get; internal set; }

        /// <summary>title, toolbar, label, image, entry, search, editor, button, switch, checkbox, radio, tap,
        /// row, group, web, carousel, page.</summary>
        public string Kind { get; internal set; }

        public string Text { get; internal set; }

        /// <summary>The view, toolbar item or cell behind the line.</summary>
        public object Element { get; internal set; }

        /// <summary>For rows and group headers: the list and the position of the row in it.</summary>
        public ListView List { get; internal set; }
        public int GroupIndex { get; internal set; }
        public int RowIndex { get; internal set; }

        /// <summary>For rows: the bound item.</summary>
        public object Row => (Element as Cell)?.BindingContext;

        public override string ToString() => $"{Number,3}. {Kind}: {Text.Replace("\r\n", "\n").Replace("\n", " \\n ")}";
    }

    static class ScreenReader
    {
        static readonly MethodInfo _GetIsBound = typeof(BindableObject).GetMethod("GetIsBound", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);

        /// <summary>The page the user sees: the top modal page, or the main page, through navigation pages.</summary>
        public static Page TopPage(Application app)
        {
            var main = app?.MainPage;
            if (main == null)
                return null;
            Page page = main.Navigation.ModalStack.LastOrDefault() ?? main;
            // Only navigation pages are descended: a TabbedPage or MasterDetailPage is returned
            // itself, so Read lists none of the content a phone would show inside it.
            while (page is NavigationPage nav && nav.CurrentPage != null)
                page = nav.CurrentPage;
            return page;
        }

        public static List<ScreenItem> Read(Page page)
        {
            var items = new List<ScreenItem>();
            if (page == null)
                return items;
            var content = page is CarouselPage carousel ? carousel.CurrentPage ?? (Page)carousel : page;
            if (NavigationPage.GetHasNavigationBar(page))
            {
                if (!string.IsNullOrWhiteSpace(page.Title))
                    Add(items, "title", page.Title, page);
                var titleView = NavigationPage.GetTitleView(page);
                if (titleView != null)
                {
                    int first = items.Count;
                    Walk(titleView, items, null);
                    foreach (var item in items.Skip(first).Where(i => i.Kind == "label"))
                        item.Kind = "title";
                }
                foreach (var toolbarItem in page.ToolbarItems)
                    Add(items, "toolbar", toolbarItem.Text ?? (toolbarItem.IconImageSource as FileImageSource)?.File, toolbarItem);
            }
            if (page is CarouselPage pages)
                Add(items, "carousel", $"page {pages.Children.IndexOf(pages.CurrentPage) + 1}/{pages.Children.Count}", pages);
            if (content is ContentPage contentPage && contentPage.Content != null)
                Walk(contentPage.Content, items, null);
            for (int i = 0; i < items.Count; i++)
                items[i].Number = i + 1;
            return items;
        }

        static ScreenItem Add(List<ScreenItem> items, string kind, string text, object element)
        {
            var item = new ScreenItem { Kind = kind, Text = text ?? "", Element = element };
            items.Add(item);
            return item;
        }

        public static TapGestureRecognizer TapOf(View view) => view.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault();

        static string LabelText(Label label)
        {
            if (label.Text != null)
                return label.Text;
            return label.FormattedText == null ? null : string.Concat(label.FormattedText.Spans.Select(s => s.Text));
        }

        static string ImageText(Image image, TapGestureRecognizer tap)
        {
            var file = (image.Source as FileImageSource)?.File ?? "(" + image.Source?.GetType().Name + ")";
            return tap?.CommandParameter is string parameter ? $"image {file} ({parameter})" : "image " + file;
        }

        static string InputText(string text, string placeholder, bool password)
        {
            if (string.IsNullOrEmpty(text))
                return "(" + placeholder + ")";
            return password ? new string('*', text.Length) : text;
        }

        /// <summary>
        /// Adds the element's items. Inside a tappable view or a list row (texts != null) labels and
        /// plain images are not items of their own: their text goes to the enclosing item.
        /// </summary>
        static void Walk(Element element, List<ScreenItem> items, List<string> texts)
        {
            // Only IsVisible hides an element here. A view with Opacity 0, zero size or scrolled
            // out of sight is still listed, unlike on a phone screen.
            if (element is VisualElement visual && !visual.IsVisible)
                return;
            string disabled = element is VisualElement v && !v.IsEnabled ? " (disabled)" : "";
            var tap = element is View view ? TapOf(view) : null;
            switch (element)
            {
                case InputKitRadioButton radio:
                    Add(items, "radio", (radio.IsChecked ? "(o) " : "( ) ") + radio.Text + disabled, radio);
                    return;
                case RadioButton radio:
                    Add(items, "radio", (radio.IsChecked ? "(o) " : "( ) ") + radio.Content + disabled, radio);
                    return;
                case ListView list:
                    WalkList(list, items);
                    return;
                case Label label:
                    var text = LabelText(label);
                    if (tap != null)
                        Add(items, "tap", text + disabled, label);
                    else if (string.IsNullOrWhiteSpace(text))
                        return;
                    else if (text.Trim() == ":" && (texts?.Count > 0 || (texts == null && items.LastOrDefault()?.Kind == "label")))
                    {
                        // A colon label between a caption and its value joins the caption.
                        if (texts != null)
                            texts[texts.Count - 1] += ":";
                        else
                            items[items.Count - 1].Text += ":";
                    }
                    else if (texts != null)
                        texts.Add(text);
                    else
                        Add(items, "label", text, label);
                    return;
                case Image image:
                    // Images are shown when tappable, or when their source is bound (they show state or data).
                    if (tap != null)
                        Add(items, "tap", ImageText(image, tap) + disabled, image);
                    else if (!(bool)_GetIsBound.Invoke(image, new object[] { Image.SourceProperty }))
                        return;
                    else if (texts != null)
                        texts.Add("[" + ImageText(image, null).Substring(6) + "]");
                    else
                        Add(items, "image", ImageText(image, null).Substring(6), image);
                    return;
                case Entry entry:
                    Add(items, "entry", InputText(entry.Text, entry.Placeholder, entry.IsPassword) + disabled, entry);
                    return;
                case SearchBar search:
                    Add(items, "search", InputText(search.Text, search.Placeholder, false) + disabled, search);
                    return;
                case Editor editor:
                    Add(items, "editor", InputText(editor.Text, editor.Placeholder, false) + disabled, editor);
                    return;
                case Button button:
                    Add(items, "button", (button.Text ?? (button.ImageSource as FileImageSource)?.File) + disabled, button);
                    return;
                case Switch toggle:
                    Add(items, "switch", (toggle.IsToggled ? "on" : "off") + disabled, toggle);
                    return;
                case CheckBox check:
                    Add(items, "checkbox", (check.IsChecked ? "[x]" : "[ ]") + disabled, check);
                    return;
                case WebView web:
                    Add(items, "web", web.Source is UrlWebViewSource url ? url.Url : web.Source is HtmlWebViewSource ? "(html)" : "(empty)", web);
                    return;
                case CarouselViewControl carousel:
                    int count = carousel.ItemsSource?.Cast<object>().Count() ?? 0;
                    Add(items, "carousel", $"{(count == 0 ? 0 : carousel.Position + 1)}/{count}", carousel);
                    break;
            }
            if (tap != null)
            {
                var item = Add(items, "tap", "", element);
                var inner = new List<string>();
                WalkChildren(element, items, inner);
                item.Text = (inner.Count > 0 ? string.Join(" | ", inner) : "(" + element.GetType().Name + ")") + disabled;
                return;
            }
            WalkChildren(element, items, texts);
        }

        static void WalkChildren(Element element, List<ScreenItem> items, List<string> texts)
        {
            foreach (var child in ((IElementController)element).LogicalChildren.ToList())
                Walk(child, items, texts);
        }

        static void WalkList(ListView list, List<ScreenItem> items)
        {
            if (list.HeaderElement != null)
                Walk(list.HeaderElement, items, null);
            // Every templated row is listed, including rows a phone would show only after
            // scrolling the list.
            var templated = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
            if (list.IsGroupingEnabled)
            {
                for (int g = 0; g < templated.Count; g++)
                {
                    var group = templated.GetGroup(g);
                    AddCell(items, "group", group.HeaderContent, list, g, -1);
                    for (int i = 0; i < group.Count; i++)
                        AddCell(items, "row", group[i], list, g, i);
                }
            }
            else
            {
                for (int i = 0; i < templated.Count; i++)
                    AddCell(items, "row", templated[i], list, 0, i);
            }
            if (list.FooterElement != null)
                Walk(list.FooterElement, items, null);
        }

        static void AddCell(List<ScreenItem> items, string kind, Cell cell, ListView list, int group, int row)
        {
            if (cell == null)
                return;
            var item = Add(items, kind, "", cell);
            item.List = list;
            item.GroupIndex = group;
            item.RowIndex = row;
            var texts = new List<string>();
            switch (cell)
            {
                case ViewCell viewCell when viewCell.View != null:
                    // A row whose whole view is tappable is tapped as the row.
                    var tap = TapOf(viewCell.View);
                    if (tap != null)
                        WalkChildren(viewCell.View, items, texts);
                    else
                        Walk(viewCell.View, items, texts);
                    break;
                case TextCell textCell:
                    texts.Add(textCell.Text);
                    if (!string.IsNullOrEmpty(textCell.Detail))
                        texts.Add(textCell.Detail);
                    break;
                case SwitchCell switchCell:
                    texts.Add(switchCell.Text + (switchCell.On ? " on" : " off"));
                    break;
            }
            item.Text = string.Join(" | ", texts);
        }
    }
}
