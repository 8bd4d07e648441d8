/*
 * Holds the layout state of one menu as two bindable properties, each raising a change
 * notification through the ObservableObject base.
 */
using SCADA.CommonLib;

namespace SCADA.CommonCtrl.WpfControl
{
    public class MenuLayoutParameter : ObservableObject
    {
        private string _ChildHeights;
        /// <summary>
        /// 菜单的子菜单选中状态(逗号分隔）
        /// </summary>
        public string ChildHeights
        {
            get => _ChildHeights;
            set
            {
                // String != compares content, so assigning an equal string raises no notification.
                if (value != _ChildHeights)
                {
                    _ChildHeights = value;
                    OnPropertyChanged(nameof(ChildHeights));
                }
            }
        }

        private bool _AccordionState;
        /// <summary>
        /// 折叠状态 true展开 false折叠
        /// </summary>
        public bool AccordionState { get => _AccordionState; set
            {
                // Notifying only on a real change keeps bindings from refreshing when the same
                // state is set again.
                if(value!=_AccordionState)
                {
                    _AccordionState=value;
                    OnPropertyChanged(nameof(AccordionState));
                }
            }
        }
    }

}
