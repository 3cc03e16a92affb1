using System.Linq;

namespace BririRel.UI.Window
{
    /// <summary>
    /// Interaction logic for News.xaml
    /// </summary>
    public partial class News
    {
        public News()
        {
            InitializeComponent();
            // Items are keyed "1" to total_items, so the highest key is the newest.
            itemsNews.ItemsSource = Model.News.GetNews().items.OrderByDescending(item => int.Parse(item.Key)).Select(item => item.Value);
        }
    }
}
