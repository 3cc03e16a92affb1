/*
 * Dialog showing an available update. It binds to itself to display the running assembly version
 * beside the latest update's name and description, and closes with a true result when OK is
 * clicked.
 */
using System.Windows;
using System.Windows.Controls;
using BririRel.Model;

namespace BririRel.UI.Window
{
    /// <summary>
    /// Interaction logic for Update.xaml
    /// </summary>
    public partial class Update
    {
        private readonly Model.Update.LatestUpdate latestUpdate;

        /// <summary>
        /// Uses the raw description field, not the line-break-normalized Description.
        /// </summary>
        public string Changes => latestUpdate.description;
        public string CurrentVersion => Application.ResourceAssembly.ManifestModule.Assembly.GetName().Version.ToString();
        public string LatestVersion => latestUpdate.name;

        public Update(Model.Update.LatestUpdate latestUpdate)
        {
            this.latestUpdate = latestUpdate;

            InitializeComponent();
            DataContext = this;
        }

        private void BtnOk_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
