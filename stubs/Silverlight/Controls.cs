// Stand-in for the Silverlight runtime: System.Windows.Controls and Shapes (element tree and events, no drawing).
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;

namespace System.Windows.Controls
{
    public class Control : FrameworkElement
    {
        public bool IsEnabled { get; set; } = true;
        public Brush Background { get; set; }
        public Brush BorderBrush { get; set; }
        public Brush Foreground { get; set; }
        /// <summary>
        /// FontSize defaults to 0 here, while Silverlight's default is 11.
        /// </summary>
        public double FontSize { get; set; }
    }

    /// <summary>A panel's children; adding sets the child's Parent.</summary>
    public class UIElementCollection : IEnumerable<UIElement>
    {
        readonly List<UIElement> list = new List<UIElement>();
        readonly DependencyObject owner;
        internal UIElementCollection(DependencyObject owner) { this.owner = owner; }
        public int Count { get { return list.Count; } }
        public UIElement this[int index] { get { return list[index]; } }
        public void Add(UIElement e) { Insert(list.Count, e); }
        /// <summary>
        /// An element that already has a parent is added without complaint, unlike Silverlight,
        /// which throws when the element is already another element's child.
        /// </summary>
        public void Insert(int index, UIElement e) { list.Insert(index, e); FrameworkElement.Adopt(e, owner); }
        public bool Remove(UIElement e) { FrameworkElement.Adopt(e, null); return list.Remove(e); }
        public void RemoveAt(int index) { Remove(list[index]); }
        public bool Contains(UIElement e) { return list.Contains(e); }
        public IEnumerator<UIElement> GetEnumerator() { return list.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return list.GetEnumerator(); }
    }

    public class Panel : FrameworkElement
    {
        public Panel() { Children = new UIElementCollection(this); }
        public UIElementCollection Children { get; }
        public Brush Background { get; set; }
        internal override IEnumerable<FrameworkElement> LogicalChildren { get { return Children.OfType<FrameworkElement>(); } }
    }

    public class Canvas : Panel
    {
        public static readonly DependencyProperty LeftProperty = new DependencyProperty(0.0);
        public static readonly DependencyProperty TopProperty = new DependencyProperty(0.0);
    }

    public class StackPanel : Panel { }
    public class Grid : Panel { }

    public class ContentControl : Control
    {
        object content;
        public object Content
        {
            get { return content; }
            set { Adopt(content, null); content = value; Adopt(value, this); }
        }
        internal override IEnumerable<FrameworkElement> LogicalChildren
        {
            get { return content is FrameworkElement fe ? new[] { fe } : Enumerable.Empty<FrameworkElement>(); }
        }
    }

    public class UserControl : ContentControl { }
    public class ScrollViewer : ContentControl { }

    public class ToolTip : ContentControl
    {
        /// <summary>
        /// IsOpen is only stored here and shows no popup, while in Silverlight setting it opens or
        /// closes the tooltip.
        /// </summary>
        public bool IsOpen { get; set; }
    }

    public static class ToolTipService
    {
        public static readonly DependencyProperty ToolTipProperty = new DependencyProperty(null);
        public static void SetToolTip(DependencyObject element, object value) { element.SetValue(ToolTipProperty, value); }
        public static object GetToolTip(DependencyObject element) { return element.GetValue(ToolTipProperty); }
    }

    public class TextBlock : FrameworkElement
    {
        public string Text { get; set; } = "";
        /// <summary>
        /// This also defaults to 0, where Silverlight uses 11.
        /// </summary>
        public double FontSize { get; set; }
        public FontFamily FontFamily { get; set; }
        public FontSource FontSource { get; set; }
        public Brush Foreground { get; set; }
        public TextAlignment TextAlignment { get; set; }
        /// <summary>No layout in the stand-in: always 0.</summary>
        public double ActualWidth { get { return 0; } }
    }

    public class TextChangedEventArgs : RoutedEventArgs { }
    public delegate void TextChangedEventHandler(object sender, TextChangedEventArgs e);

    public class TextBox : Control
    {
        string text = "";
        public bool IsReadOnly { get; set; }
        public event TextChangedEventHandler TextChanged;
        public string Text
        {
            get { return text; }
            set
            {
                value = value ?? "";
                if (value == text) return;
                text = value;
                TextChanged?.Invoke(this, new TextChangedEventArgs());
            }
        }
    }

    public class Image : FrameworkElement
    {
        public static readonly DependencyProperty SourceProperty = new DependencyProperty(null);
        public ImageSource Source
        {
            get { return (ImageSource)GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }
    }

    /// <summary>A button raises Click when the left button is released on it.</summary>
    public class ButtonBase : ContentControl
    {
        /// <summary>
        /// Click is raised on any left-button release, even while IsEnabled is false and without a
        /// matching press. A Silverlight button in its default release mode needs both the press
        /// and the release on it, and it raises no Click while disabled.
        /// </summary>
        public ButtonBase() { MouseLeftButtonUp += (s, e) => OnClick(); }
        public event RoutedEventHandler Click;
        protected virtual void OnClick() { Click?.Invoke(this, new RoutedEventArgs()); }
    }

    public class Button : ButtonBase { }

    /// <summary>A click raises Click, then opens NavigateUri through the browser (a new window for a target name).</summary>
    public class HyperlinkButton : ButtonBase
    {
        public Uri NavigateUri { get; set; }
        public string TargetName { get; set; }
        protected override void OnClick()
        {
            base.OnClick();
            if (NavigateUri == null) return;
            if (string.IsNullOrEmpty(TargetName) || TargetName == "_self")
                Browser.HtmlPage.Window.Navigate(NavigateUri);
            else
                Browser.HtmlPage.PopupWindow(NavigateUri, TargetName, null);
        }
    }

    /// <summary>A click toggles IsChecked, then raises Click.</summary>
    public class CheckBox : ButtonBase
    {
        public bool? IsChecked { get; set; } = false;
        protected override void OnClick()
        {
            IsChecked = IsChecked != true;
            base.OnClick();
        }
    }

    public class ItemCollection : IEnumerable<object>
    {
        readonly List<object> list = new List<object>();
        readonly ItemsControl owner;
        internal ItemCollection(ItemsControl owner) { this.owner = owner; }
        public int Count { get { return list.Count; } }
        public object this[int index]
        {
            get { return list[index]; }
            set { FrameworkElement.Adopt(list[index], null); list[index] = value; FrameworkElement.Adopt(value, owner); }
        }
        public void Add(object item) { Insert(list.Count, item); }
        public void Insert(int index, object item)
        {
            list.Insert(index, item);
            FrameworkElement.Adopt(item, owner);
            owner.OnInserted(index, item);
        }
        public void RemoveAt(int index)
        {
            FrameworkElement.Adopt(list[index], null);
            list.RemoveAt(index);
            owner.OnRemoved(index);
        }
        public IEnumerator<object> GetEnumerator() { return list.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return list.GetEnumerator(); }
    }

    public class ItemsControl : Control
    {
        public ItemsControl() { Items = new ItemCollection(this); }
        public ItemCollection Items { get; }
        internal virtual void OnInserted(int index, object item) { }
        internal virtual void OnRemoved(int index) { }
    }

    /// <summary>
    /// These args are empty here, while Silverlight's SelectionChangedEventArgs carries AddedItems
    /// and RemovedItems.
    /// </summary>
    public class SelectionChangedEventArgs : RoutedEventArgs { }
    public delegate void SelectionChangedEventHandler(object sender, SelectionChangedEventArgs e);

    /// <summary>SelectionChanged fires on every change of SelectedIndex, from code or from the user.</summary>
    public class Selector : ItemsControl
    {
        int selectedIndex = -1;
        public event SelectionChangedEventHandler SelectionChanged;
        public object SelectedItem { get { return selectedIndex >= 0 ? Items[selectedIndex] : null; } }
        public int SelectedIndex
        {
            get { return selectedIndex; }
            set
            {
                if (value < -1 || value >= Items.Count) throw new ArgumentOutOfRangeException(nameof(value));
                if (value == selectedIndex) return;
                selectedIndex = value;
                RaiseSelectionChanged();
            }
        }
        void RaiseSelectionChanged() { SelectionChanged?.Invoke(this, new SelectionChangedEventArgs()); }
        internal override void OnInserted(int index, object item)
        {
            if (index <= selectedIndex) selectedIndex++;
            if (item is ComboBoxItem cbi && cbi.IsSelected) SelectedIndex = index;
        }
        internal override void OnRemoved(int index)
        {
            if (index < selectedIndex) selectedIndex--;
            else if (index == selectedIndex) { selectedIndex = -1; RaiseSelectionChanged(); }
        }
    }

    public class ListBox : Selector { }
    public class ComboBox : Selector { }

    public class ComboBoxItem : ContentControl
    {
        public bool IsSelected { get; set; }
    }
}

namespace System.Windows.Shapes
{
    public class Shape : FrameworkElement
    {
        public Brush Fill { get; set; }
        public Brush Stroke { get; set; }
    }

    public class Rectangle : Shape
    {
        public double RadiusX { get; set; }
        public double RadiusY { get; set; }
    }

    public class Line : Shape
    {
        public double X1 { get; set; }
        public double Y1 { get; set; }
        public double X2 { get; set; }
        public double Y2 { get; set; }
    }
}
