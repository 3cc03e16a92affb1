namespace BririRel.UI.Window
{
    /// <summary>
    /// Interaction logic for Downloads.xaml
    /// </summary>
    public partial class Downloads
    {
        public Downloads()
        {
            InitializeComponent();
            itemsDownloads.ItemsSource = Model.Downloads.GetDownloads().items.Values;
        }
    }
}
