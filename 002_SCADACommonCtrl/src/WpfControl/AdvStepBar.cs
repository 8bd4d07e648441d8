/*
 * Shows a sequence of steps as an ItemsControl whose containers are AdvStepBarItem, each labelled
 * with its 1-based position. Progress is the zero-based current step and is coerced into the item
 * range whenever it is set. Containers are numbered when generated and renumbered on every item
 * change, which also resets Progress to 0.
 */
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace SCADA.CommonCtrl.WpfControl
{
    /// <summary>
    /// 高级的StepBar控件
    /// </summary>
    public class AdvStepBar : ItemsControl
    {
        #region 属性

        #region Progress 指示该控件的当前步骤的从零开始的索引

        public static readonly DependencyProperty ProgressProperty = DependencyProperty.Register("Progress", typeof(int), typeof(AdvStepBar),
               new PropertyMetadata(0, OnProgressChangedCallback, new CoerceValueCallback(OnProgressCoerceValueCallback)));

        /// <summary>
        /// 指示该控件的当前步骤的从零开始的索引。
        /// </summary>
        public int Progress
        {
            get { return (int)GetValue(ProgressProperty); }
            set { SetValue(ProgressProperty, value); }
        }

        /// <summary>
        /// Clamps Progress to 0..Count-1: with 3 items, -2 becomes 0 and 5 becomes 2. With no
        /// items, negative values become 0 and every other value becomes -1.
        /// </summary>
        private static object OnProgressCoerceValueCallback(DependencyObject d, object baseValue)
        {
            AdvStepBar stepBar = d as AdvStepBar;
            int val = Convert.ToInt32(baseValue);

            if (val < 0)
            {
                return 0;
            }
            else if (val >= stepBar.Items.Count)
            {
                return stepBar.Items.Count - 1;
            }
            else
            {
                return val;
            }
        }

        private static void OnProgressChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }
        #endregion

        #region Orientation 控件摆放方向
        public static readonly DependencyProperty OrientationProperty = DependencyProperty.Register("Orientation", typeof(Orientation), typeof(AdvStepBar), new PropertyMetadata(Orientation.Horizontal));
        /// <summary>
        /// 控件摆放方向
        /// </summary>
        public Orientation Orientation
        {
            get { return (Orientation)GetValue(OrientationProperty); }
            set { SetValue(OrientationProperty, value); }
        }
        #endregion



        #region ItemDisplayMemberPath
        public static readonly DependencyProperty ItemDisplayMemberPathProperty = DependencyProperty.Register("ItemDisplayMemberPath", typeof(string), typeof(AdvStepBar), new PropertyMetadata(null));
        public string ItemDisplayMemberPath
        {
            get { return (string)GetValue(ItemDisplayMemberPathProperty); }
            set { SetValue(ItemDisplayMemberPathProperty, value); }
        }

        #endregion

        #region ItemContentDisplayMemberPath
        public static readonly DependencyProperty ItemContentDisplayMemberPathProperty = DependencyProperty.Register("ItemContentDisplayMemberPath", typeof(string), typeof(AdvStepBar), new PropertyMetadata(null));
        public string ItemContentDisplayMemberPath
        {
            get { return (string)GetValue(ItemContentDisplayMemberPathProperty); }
            set { SetValue(ItemContentDisplayMemberPathProperty, value); }
        }
        #endregion

        #endregion

        static AdvStepBar()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(AdvStepBar), new FrameworkPropertyMetadata(typeof(AdvStepBar)));
        }

        /// <summary>
        /// Every generated container is an AdvStepBarItem, so PrepareContainerForItemOverride can
        /// number it.
        /// </summary>
        protected override DependencyObject GetContainerForItemOverride()
        {
            return new AdvStepBarItem();
        }
        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {

            var advStepBarItem = element as AdvStepBarItem;
            // The container's index in its owning ItemsControl, plus one, becomes its Number, so
            // the third item shows "3".
            var c = AdvStepBar.ItemsControlFromItemContainer(advStepBarItem);
            int index = c.ItemContainerGenerator.IndexFromContainer(advStepBarItem);
            advStepBarItem.Number = Convert.ToString(++index);

            base.PrepareContainerForItemOverride(element, item);
        }
        /// <summary>
        /// Insertions and removals shift positions, so the realized containers are renumbered.
        /// ContainerFromIndex gives null for containers not yet generated, and those are numbered
        /// when they are prepared.
        /// </summary>
        protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
        {
            base.OnItemsChanged(e);

            for (int i = 0; i < this.Items.Count; i++)
            {
                var stepBarItem = this.ItemContainerGenerator.ContainerFromIndex(i) as AdvStepBarItem;
                if (stepBarItem != null)
                {
                    stepBarItem.Number = Convert.ToString(i + 1);
                }

            }
            // SetCurrentValue resets the step to 0 through coercion while leaving any binding on
            // Progress in place.
            this.SetCurrentValue(ProgressProperty, 0);

        }
    }
}
