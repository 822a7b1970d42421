/*
 * Shows the per-level tolerance entries of an RvmConverterConfig in an editable grid and writes
 * the edits back on OK. On initialization, each entry with a level from 1 to 6 becomes a flat
 * RvmToleranceShow row labelled with a localized level name and holding sixteen values, a line and
 * an angle value for each of eight tolerance groups. OK rebuilds each such entry from the row that
 * carries its label and puts it in place in the list passed in, which the caller still holds.
 * Cancel and Escape close without touching that list.
 */
using Newtonsoft.Json.Linq;
using SView.Convert.Tasks;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;
using System.Windows.Input;

using System.Windows.Documents;

namespace IxneVan
{
    /// <summary>
    /// RvmLODList.xaml 的交互逻辑
    /// </summary>
    public partial class RvmLODList : Window
    {
        /// <summary>
        /// The constructor replaces this empty list with the caller's list, so replacements made on
        /// OK are seen by the caller.
        /// </summary>
        private List<RvmToleranceConfig> listToleranceLevel = new List<RvmToleranceConfig>();//数据传进来
        /// <summary>
        /// Rows bound to the grid. They hold copies of the values, so grid edits stay here until
        /// SetToleranceList runs.
        /// </summary>
        private List<RvmToleranceShow> listToleranceShow = new List<RvmToleranceShow>();//数据显示到dataGridLODList

        public RvmLODList(List<RvmToleranceConfig> listToleranceLevel)
        {
            this.listToleranceLevel = listToleranceLevel;
            InitializeComponent();
        }

        private void Window_Initialized(object sender, EventArgs e)
        {
            // The rows are built before ItemsSource is set, so the grid shows all of them when it
            // is bound.
            GetToleranceList();
            dataGridLODList.ItemsSource = listToleranceShow;
            
        }
        /// <summary>
        /// Adds one row per entry, in list order, with its label taken from resources lod1 to lod6;
        /// an entry with any other level gets no row. Two entries with the same level give two rows
        /// with the same label.
        /// </summary>
        private void GetToleranceList()
        {
            for (int i = 0; i < listToleranceLevel.Count; i++)
            {
                if (listToleranceLevel[i].Level == 1)
                {
                    RvmToleranceShow rvmTolShow = GetToleranceLevel(listToleranceLevel[i]);
                    rvmTolShow.LODLevel = this.FindResource("lod1").ToString();
                    listToleranceShow.Add(rvmTolShow);
                }
                if (listToleranceLevel[i].Level == 2)
                {
                    RvmToleranceShow rvmTolShow = GetToleranceLevel(listToleranceLevel[i]);
                    rvmTolShow.LODLevel = this.FindResource("lod2").ToString();
                    listToleranceShow.Add(rvmTolShow);
                }
                if (listToleranceLevel[i].Level == 3)
                {
                    RvmToleranceShow rvmTolShow = GetToleranceLevel(listToleranceLevel[i]);
                    rvmTolShow.LODLevel = this.FindResource("lod3").ToString();
                    listToleranceShow.Add(rvmTolShow);
                }
                if (listToleranceLevel[i].Level == 4)
                {
                    RvmToleranceShow rvmTolShow = GetToleranceLevel(listToleranceLevel[i]);
                    rvmTolShow.LODLevel = this.FindResource("lod4").ToString();
                    listToleranceShow.Add(rvmTolShow);
                }
                if (listToleranceLevel[i].Level == 5)
                {
                    RvmToleranceShow rvmTolShow = GetToleranceLevel(listToleranceLevel[i]);
                    rvmTolShow.LODLevel = this.FindResource("lod5").ToString();
                    listToleranceShow.Add(rvmTolShow);
                }
                if (listToleranceLevel[i].Level == 6)
                {
                    RvmToleranceShow rvmTolShow = GetToleranceLevel(listToleranceLevel[i]);
                    rvmTolShow.LODLevel = this.FindResource("lod6").ToString();
                    listToleranceShow.Add(rvmTolShow);
                }
            }
        }
        /// <summary>
        /// Copies the line and angle values of the eight tolerance groups of one entry into a new
        /// row; LODLevel is left for the caller to set.
        /// </summary>
        private RvmToleranceShow GetToleranceLevel(RvmToleranceConfig toleranceLevel)
        {
            RvmToleranceShow tolShow = new RvmToleranceShow
            {
                EntityLine = toleranceLevel.TolEntity.LinerTor,
                EntityAngle = toleranceLevel.TolEntity.AngleTor,
                PyramidLine = toleranceLevel.TolPyramid.LinerTor,
                PyramidAngle = toleranceLevel.TolPyramid.AngleTor,
                RectTorusLine = toleranceLevel.TolRectTorus.LinerTor,
                RectTorusAngle = toleranceLevel.TolRectTorus.AngleTor,
                CircTorusLine = toleranceLevel.TolCircTorus.LinerTor,
                CircTorusAngle = toleranceLevel.TolCircTorus.AngleTor,
                DishLine = toleranceLevel.TolDish.LinerTor,
                DishAngle = toleranceLevel.TolDish.AngleTor,
                PortionSphereLine = toleranceLevel.TolPortionSphere.LinerTor,
                PortionSphereAngle = toleranceLevel.TolPortionSphere.AngleTor,
                ConeLine = toleranceLevel.TolCone.LinerTor,
                ConeAngle = toleranceLevel.TolCone.AngleTor,
                CylinderLine = toleranceLevel.TolCylinder.LinerTor,
                CylinderAngle = toleranceLevel.TolCylinder.AngleTor
            };

            return tolShow;
        }
        /// <summary>
        /// Writes the grid rows back over the matching entries. The element written keeps the
        /// entry's Level, so the later ifs do not match it again.
        /// </summary>
        private void SetToleranceList()
        {
            for (int i = 0; i < listToleranceLevel.Count; i++)
            {
                if (listToleranceLevel[i].Level == 1)
                {
                    // Each matching entry is replaced by a new object, so any reference to the old
                    // entry held elsewhere keeps the old values.
                    listToleranceLevel[i] = SetToleranceLevel(this.FindResource("lod1").ToString(), 1);
                }
                if (listToleranceLevel[i].Level == 2)
                {
                    listToleranceLevel[i] = SetToleranceLevel(this.FindResource("lod2").ToString(), 2);
                }
                if (listToleranceLevel[i].Level == 3)
                {
                    listToleranceLevel[i] = SetToleranceLevel(this.FindResource("lod3").ToString(), 3);
                }
                if (listToleranceLevel[i].Level == 4)
                {
                    listToleranceLevel[i] = SetToleranceLevel(this.FindResource("lod4").ToString(), 4);
                }
                if (listToleranceLevel[i].Level == 5)
                {
                    listToleranceLevel[i] = SetToleranceLevel(this.FindResource("lod5").ToString(), 5);
                }
                if (listToleranceLevel[i].Level == 6)
                {
                    listToleranceLevel[i] = SetToleranceLevel(this.FindResource("lod6").ToString(), 6);
                }
            }
        }
        /// <summary>
        /// The row with that label as an entry of the given level; null when no row carries that
        /// label.
        /// </summary>
        private RvmToleranceConfig SetToleranceLevel(string strLODlevel, int level)
        {
            // The label lookup returns the first match, so entries that share a level are all
            // rebuilt from the first of their rows.
            for (int i = 0; i < listToleranceShow.Count; i++)
            {
                if (listToleranceShow[i].LODLevel == strLODlevel)
                {
                    // The nested initializers set properties on the group objects that the
                    // constructor creates rather than assigning new ones, so those objects must be
                    // non-null after new RvmToleranceConfig(level). Any member not listed here
                    // keeps the constructor's value, not the old entry's value.
                    RvmToleranceConfig tolConfig = new RvmToleranceConfig(level)
                    {
                        TolEntity = { LinerTor = listToleranceShow[i].EntityLine, AngleTor = listToleranceShow[i].EntityAngle },
                        TolPyramid = { LinerTor = listToleranceShow[i].PyramidLine, AngleTor = listToleranceShow[i].PyramidAngle },
                        TolRectTorus = { LinerTor = listToleranceShow[i].RectTorusLine, AngleTor = listToleranceShow[i].RectTorusAngle },
                        TolCircTorus = { LinerTor = listToleranceShow[i].CircTorusLine, AngleTor = listToleranceShow[i].CircTorusAngle },
                        TolDish = { LinerTor = listToleranceShow[i].DishLine, AngleTor = listToleranceShow[i].DishAngle },
                        TolPortionSphere = { LinerTor = listToleranceShow[i].PortionSphereLine, AngleTor = listToleranceShow[i].PortionSphereAngle },
                        TolCone = { LinerTor = listToleranceShow[i].ConeLine, AngleTor = listToleranceShow[i].ConeAngle },
                        TolCylinder = { LinerTor = listToleranceShow[i].CylinderLine, AngleTor = listToleranceShow[i].CylinderAngle }
                    };

                    return tolConfig;
                }
            }
            return null;
        }

        /// <summary>
        /// Escape closes the window the same way Cancel does, without writing the rows back.
        /// </summary>
        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                this.Close();
            }
        }

        private void buttonReset_Click(object sender, RoutedEventArgs e)
        {

        }

        private void buttonOK_Click(object sender, RoutedEventArgs e)
        {
           // Rows are written back only on this path; closing the window any other way leaves the
           // list unchanged.
           SetToleranceList();
           this.Close();
        }

        private void buttonCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
    /// <summary>
    /// Flat row type for the grid: one string label and sixteen doubles, two for each tolerance
    /// group. Public setters let the grid write edits into the row, and LODLevel is also the key
    /// that SetToleranceLevel matches on.
    /// </summary>
    public class RvmToleranceShow
    {
        public RvmToleranceShow() { }
        public string LODLevel { set; get; }//LOD级别
        public double EntityLine { set; get; }
        public double EntityAngle { set; get; }
        public double PyramidLine { set; get; }
        public double PyramidAngle { set;get; }
        public double RectTorusLine { set; get; }
        public double RectTorusAngle { set; get; }
        public double CircTorusLine { set; get; }
        public double CircTorusAngle { set; get; }
        public double DishLine { set; get; }
        public double DishAngle { set; get; }
        public double PortionSphereLine { set; get; }
        public double PortionSphereAngle { set; get; }
        public double ConeLine { set; get; }
        public double ConeAngle { set; get; }
        public double CylinderLine { set; get; }
        public double CylinderAngle { set; get; }

    }
}
