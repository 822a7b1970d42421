/*
 * Dialog that shows a list of ToleranceConfig levels as editable rows and writes them back. During
 * initialization, each config with Level 1 to 6 is flattened into a ToleranceShow row, labelled
 * with the lodN resource text and bound to dataGridLODList. On OK, each such config is rebuilt
 * from the row whose label matches its level's text. Rows and configs are paired only through that
 * label text, not by index. The config list is the caller's own object, so OK replaces its entries
 * in place, while Cancel and Escape leave it untouched.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using SView.Convert.Tasks;

namespace IxneVan
{
    /// <summary>
    /// LODList.xaml 的交互逻辑
    /// </summary>
    public partial class LODList : Window
    {
        private List<ToleranceConfig> listToleranceLevel = new List<ToleranceConfig>();
        /// <summary>
        /// Rows shown in the grid, one per config whose Level is 1 to 6, in the order of
        /// listToleranceLevel; SetToleranceLevel reads the values back from here.
        /// </summary>
        private List<ToleranceShow> listToleranceShow = new List<ToleranceShow>();

        public LODList(List<ToleranceConfig> listToleranceLevel)
        {
            // Stores a reference, not a copy, so the caller sees the replacements SetToleranceList
            // makes. It is set before InitializeComponent so the list is already in place if
            // Window_Initialized runs while the XAML loads.
            this.listToleranceLevel = listToleranceLevel;
            this.InitializeComponent();
        }

        private void Window_Initialized(object sender, System.EventArgs e)
        {
            this.GetToleranceList();
            // The grid's items are these same ToleranceShow objects, so what it holds when OK is
            // pressed is what SetToleranceList reads.
            this.dataGridLODList.ItemsSource = this.listToleranceShow;
        }

        private void buttonReset_Click(object sender, RoutedEventArgs e)
        {
        }

        private void buttonOK_Click(object sender, RoutedEventArgs e)
        {
            // Copies the rows back into the config list before closing; the Cancel and Escape
            // paths skip this, so nothing is written.
            this.SetToleranceList();
            this.Close();
        }

        private void buttonCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void GetToleranceList()
        {
            // Levels outside 1 to 6 match none of the checks and get no row, and SetToleranceList
            // also leaves them as they are.
            for (int i = 0; i < this.listToleranceLevel.Count; i++)
            {
                if (this.listToleranceLevel[i].Level == 1)
                {
                    ToleranceShow tolShow = this.GetToleranceLevel(this.listToleranceLevel[i]);
                    // FindResource searches from this window up to the application resources, so
                    // the label follows whichever language dictionary LoadLangage put last; it
                    // throws if the key is not found.
                    tolShow.LODLevel = this.FindResource("lod1").ToString();
                    this.listToleranceShow.Add(tolShow);
                }

                if (this.listToleranceLevel[i].Level == 2)
                {
                    ToleranceShow tolShow = this.GetToleranceLevel(this.listToleranceLevel[i]);
                    tolShow.LODLevel = this.FindResource("lod2").ToString();
                    this.listToleranceShow.Add(tolShow);
                }

                if (this.listToleranceLevel[i].Level == 3)
                {
                    ToleranceShow tolShow = this.GetToleranceLevel(this.listToleranceLevel[i]);
                    tolShow.LODLevel = this.FindResource("lod3").ToString();
                    this.listToleranceShow.Add(tolShow);
                }

                if (this.listToleranceLevel[i].Level == 4)
                {
                    ToleranceShow tolShow = this.GetToleranceLevel(this.listToleranceLevel[i]);
                    tolShow.LODLevel = this.FindResource("lod4").ToString();
                    this.listToleranceShow.Add(tolShow);
                }

                if (this.listToleranceLevel[i].Level == 5)
                {
                    ToleranceShow tolShow = this.GetToleranceLevel(this.listToleranceLevel[i]);
                    tolShow.LODLevel = this.FindResource("lod5").ToString();
                    this.listToleranceShow.Add(tolShow);
                }

                if (this.listToleranceLevel[i].Level == 6)
                {
                    ToleranceShow tolShow = this.GetToleranceLevel(this.listToleranceLevel[i]);
                    tolShow.LODLevel = this.FindResource("lod6").ToString();
                    this.listToleranceShow.Add(tolShow);
                }
            }
        }

        /// <summary>
        /// Flattens the linear and angle tolerances of the TolEntity, TolQuilt and TolCable groups
        /// into one row; the caller sets LODLevel afterwards.
        /// </summary>
        private ToleranceShow GetToleranceLevel(ToleranceConfig toleranceLevel)
        {
            ToleranceShow tolShow = new ToleranceShow();
            tolShow.EntityLine = toleranceLevel.TolEntity.LinerTor;
            tolShow.EntityAngle = toleranceLevel.TolEntity.AngleTor;
            tolShow.QuiltLine = toleranceLevel.TolQuilt.LinerTor;
            tolShow.QuiltAngle = toleranceLevel.TolQuilt.AngleTor;
            tolShow.CableLine = toleranceLevel.TolCable.LinerTor;
            tolShow.CableAngle = toleranceLevel.TolCable.AngleTor;

            return tolShow;
        }

        private void SetToleranceList()
        {
            // Each config of Level N is replaced by a new one built from the row labelled with the
            // lodN text; if two configs share a level, both get the first such row's values, since
            // SetToleranceLevel returns the first match.
            for (int i = 0; i < this.listToleranceLevel.Count; i++)
            {
                // These checks are separate ifs, not else-ifs. An entry written back keeps its
                // Level, so a later branch does not match it again.
                if (this.listToleranceLevel[i].Level == 1)
                {
                    this.listToleranceLevel[i] = this.SetToleranceLevel(this.FindResource("lod1").ToString(), 1);
                }

                if (this.listToleranceLevel[i].Level == 2)
                {
                    this.listToleranceLevel[i] = this.SetToleranceLevel(this.FindResource("lod2").ToString(), 2);
                }

                if (this.listToleranceLevel[i].Level == 3)
                {
                    this.listToleranceLevel[i] = this.SetToleranceLevel(this.FindResource("lod3").ToString(), 3);
                }

                if (this.listToleranceLevel[i].Level == 4)
                {
                    this.listToleranceLevel[i] = this.SetToleranceLevel(this.FindResource("lod4").ToString(), 4);
                }

                if (this.listToleranceLevel[i].Level == 5)
                {
                    this.listToleranceLevel[i] = this.SetToleranceLevel(this.FindResource("lod5").ToString(), 5);
                }

                if (this.listToleranceLevel[i].Level == 6)
                {
                    this.listToleranceLevel[i] = this.SetToleranceLevel(this.FindResource("lod6").ToString(), 6);
                }
            }
        }

        /// <summary>
        /// Builds a fresh ToleranceConfig of the given level from the first row whose label equals
        /// strLODlevel by ordinal string comparison, so only these six tolerances and whatever the
        /// constructor sets survive. Returns null when no row has that label.
        /// </summary>
        private ToleranceConfig SetToleranceLevel(string strLODlevel, int level)
        {
            for (int i = 0; i < this.listToleranceShow.Count; i++)
            {
                if (this.listToleranceShow[i].LODLevel == strLODlevel)
                {
                    ToleranceConfig tolConfig = new ToleranceConfig(level);
                    tolConfig.TolEntity.LinerTor = this.listToleranceShow[i].EntityLine;
                    tolConfig.TolEntity.AngleTor = this.listToleranceShow[i].EntityAngle;
                    tolConfig.TolQuilt.LinerTor = this.listToleranceShow[i].QuiltLine;
                    tolConfig.TolQuilt.AngleTor = this.listToleranceShow[i].QuiltAngle;
                    tolConfig.TolCable.LinerTor = this.listToleranceShow[i].CableLine;
                    tolConfig.TolCable.AngleTor = this.listToleranceShow[i].CableAngle;
                    return tolConfig;
                }
            }

            return null;
        }

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            // Escape closes the window the same way Cancel does, without writing the rows back.
            if (e.Key == Key.Escape)
            {
                this.Close();
            }
        }
    }
}
