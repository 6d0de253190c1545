// Stand-in for CarouselView.FormsPlugin (CarouselViewControl, PositionSelectedEventArgs, IndicatorsShape,
// CarouselViewOrientation in CarouselView.FormsPlugin.Abstractions; CarouselViewRenderer in .Android): only the
// members the app uses. The control shows the item at Position through ItemTemplate as its Content; a swipe is
// Position + 1 or - 1 (kept within the items). New items select the item at Position, as a swipe does.
using System;
using System.Collections;
using System.Linq;
using Xamarin.Forms;

namespace CarouselView.FormsPlugin.Abstractions
{
    /// <summary>
    /// Shows one item at a time: the item at Position is built from ItemTemplate, or from the
    /// template a DataTemplateSelector picks, and set as Content with the item as its
    /// BindingContext. When no view results, a Label of the item's text is shown instead, and when
    /// there is no item at Position, Content is empty. Position is clamped to the items when there
    /// are any, so 5 with 3 items becomes 2. A change of Position or ItemsSource rebuilds the
    /// content and raises PositionSelected. Indicator and orientation settings are only stored, and
    /// the renderer's Init does nothing.
    /// </summary>
    public enum IndicatorsShape
    {
        Circle,
        Square,
    }

    public enum CarouselViewOrientation
    {
        Horizontal,
        Vertical,
    }

    public class PositionSelectedEventArgs : EventArgs
    {
        public int NewValue { get; set; }
    }

    public class CarouselViewControl : ContentView
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable),
            typeof(CarouselViewControl), null, propertyChanged: (b, o, n) => ((CarouselViewControl)b).OnPositionChanged(((CarouselViewControl)b).Position));
        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate),
            typeof(CarouselViewControl), null, propertyChanged: (b, o, n) => ((CarouselViewControl)b).ShowCurrent());
        public static readonly BindableProperty PositionProperty = BindableProperty.Create(nameof(Position), typeof(int),
            typeof(CarouselViewControl), 0, BindingMode.TwoWay, coerceValue: (b, v) => ((CarouselViewControl)b).Coerce((int)v),
            propertyChanged: (b, o, n) => ((CarouselViewControl)b).OnPositionChanged((int)n));
        public static readonly BindableProperty ShowIndicatorsProperty = BindableProperty.Create(nameof(ShowIndicators), typeof(bool),
            typeof(CarouselViewControl), false);
        public static readonly BindableProperty IndicatorsShapeProperty = BindableProperty.Create(nameof(IndicatorsShape), typeof(IndicatorsShape),
            typeof(CarouselViewControl), IndicatorsShape.Circle);
        public static readonly BindableProperty CurrentPageIndicatorTintColorProperty = BindableProperty.Create(nameof(CurrentPageIndicatorTintColor),
            typeof(Color), typeof(CarouselViewControl), Color.Default);
        public static readonly BindableProperty OrientationProperty = BindableProperty.Create(nameof(Orientation), typeof(CarouselViewOrientation),
            typeof(CarouselViewControl), CarouselViewOrientation.Horizontal);

        public event EventHandler<PositionSelectedEventArgs> PositionSelected;

        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public DataTemplate ItemTemplate
        {
            get => (DataTemplate)GetValue(ItemTemplateProperty);
            set => SetValue(ItemTemplateProperty, value);
        }

        /// <summary>Index of the item shown. A swipe sets it one up or down.</summary>
        public int Position
        {
            get => (int)GetValue(PositionProperty);
            set => SetValue(PositionProperty, value);
        }

        public bool ShowIndicators
        {
            get => (bool)GetValue(ShowIndicatorsProperty);
            set => SetValue(ShowIndicatorsProperty, value);
        }

        public IndicatorsShape IndicatorsShape
        {
            get => (IndicatorsShape)GetValue(IndicatorsShapeProperty);
            set => SetValue(IndicatorsShapeProperty, value);
        }

        public Color CurrentPageIndicatorTintColor
        {
            get => (Color)GetValue(CurrentPageIndicatorTintColorProperty);
            set => SetValue(CurrentPageIndicatorTintColorProperty, value);
        }

        public CarouselViewOrientation Orientation
        {
            get => (CarouselViewOrientation)GetValue(OrientationProperty);
            set => SetValue(OrientationProperty, value);
        }

        /// <summary>Keeps the position on an item while there are items.</summary>
        int Coerce(int position)
        {
            int count = ItemsSource?.Cast<object>().Count() ?? 0;
            return count == 0 ? position : Math.Max(0, Math.Min(position, count - 1));
        }

        void OnPositionChanged(int position)
        {
            ShowCurrent();
            PositionSelected?.Invoke(this, new PositionSelectedEventArgs { NewValue = position });
        }

        void ShowCurrent()
        {
            var item = ItemsSource?.Cast<object>().ElementAtOrDefault(Position);
            if (item == null)
            {
                Content = null;
                return;
            }
            var template = ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(item, this) : ItemTemplate;
            var view = template?.CreateContent() as View ?? new Label { Text = item.ToString() };
            view.BindingContext = item;
            Content = view;
        }
    }
}

namespace CarouselView.FormsPlugin.Android
{
    public static class CarouselViewRenderer
    {
        /// <summary>Nothing to set up: the device reads the control's Content, no native view renders it.</summary>
        public static void Init()
        {
        }
    }
}
