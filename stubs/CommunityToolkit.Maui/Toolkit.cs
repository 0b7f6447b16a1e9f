// Stand-in for CommunityToolkit.Maui (not served here): UseMauiCommunityToolkit, MaskedBehavior and
// ToObservableCollection, the members the app calls.
using System.Collections.ObjectModel;
using System.Text;

[assembly: XmlnsDefinition("http://schemas.microsoft.com/dotnet/2022/maui/toolkit", "CommunityToolkit.Maui.Behaviors")]

namespace CommunityToolkit.Maui
{
    public static class AppBuilderExtensions
    {
        /// <summary>The toolkit registers nothing the app uses; the builder is handed on.</summary>
        public static MauiAppBuilder UseMauiCommunityToolkit(this MauiAppBuilder builder) => builder;
    }
}

namespace CommunityToolkit.Maui.Behaviors
{
    /// <summary>
    /// Formats an entry's text to Mask as it is typed: each 'X' takes a typed character, the other mask
    /// characters are put in by the behavior.
    /// </summary>
    public class MaskedBehavior : Behavior<Entry>
    {
        public static readonly BindableProperty MaskProperty =
            BindableProperty.Create(nameof(Mask), typeof(string), typeof(MaskedBehavior), string.Empty);

        public string Mask
        {
            get => (string)GetValue(MaskProperty);
            set => SetValue(MaskProperty, value);
        }

        protected override void OnAttachedTo(Entry bindable)
        {
            base.OnAttachedTo(bindable);
            bindable.TextChanged += OnTextChanged;
        }

        protected override void OnDetachingFrom(Entry bindable)
        {
            bindable.TextChanged -= OnTextChanged;
            base.OnDetachingFrom(bindable);
        }

        void OnTextChanged(object? sender, TextChangedEventArgs e)
        {
            var entry = (Entry)sender!;
            var formatted = Format(e.NewTextValue);
            if (formatted != e.NewTextValue)
                entry.Text = formatted;
        }

        string Format(string? text)
        {
            if (string.IsNullOrEmpty(text) || string.IsNullOrEmpty(Mask))
                return text ?? string.Empty;

            var typed = text.Where(c => !Mask.Contains(c) || c == 'X').ToList();
            var result = new StringBuilder();
            int next = 0;
            foreach (var m in Mask)
            {
                if (next == typed.Count)
                    break;
                result.Append(m == 'X' ? typed[next++] : m);
            }
            return result.ToString();
        }
    }
}

namespace CommunityToolkit.Maui.Core.Extensions
{
    public static class CollectionExtensions
    {
        public static ObservableCollection<T> ToObservableCollection<T>(this IEnumerable<T> source) => new(source);
    }
}
