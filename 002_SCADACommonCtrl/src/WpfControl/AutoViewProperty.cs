using System;
using System.Collections;
using System.Windows.Data;
using System.Windows.Input;
using SCADA.CommonCtrl.WpfHelper;
using SCADA.CommonLib;

namespace SCADA.CommonCtrl.WpfControl
{
    public class AutoViewProperty<T> : AutoViewProperty
    {
        public AutoViewProperty()
        {
            // Writes the protected field directly, so construction raises no Type change
            // notification.
            _Type = typeof(T);
        }
        /// <summary>
        /// Hides the base object Value under the same name; code holding an AutoViewProperty
        /// reference still reaches the base setter, which compares references instead of calling
        /// Equals.
        /// </summary>
        public new T Value
        {
            // A null _Value yields default(T), for example 0 when T is int; a non-null _Value that
            // is not a T makes this cast throw InvalidCastException.
            get => _Value != null ? (T)_Value : default(T);
            set
            {
                //不相等则就更新
                if (value == null || !value.Equals(_Value))
                {
                    _Value = value;
                    this.OnPropertyChanged(nameof(Value));
                }
            }
        }
    }

    public class AutoViewProperty : ObservableObject
    {
        private string _BindingPath;
        private string _DisPlayName;
        /// <summary>
        /// Holds the raw value given to Icon, before any conversion.
        /// </summary>
        object _icon;

        /// <summary>
        /// Defaults to a function that returns null for any property; this class only stores it.
        /// </summary>
        public Func<AutoViewProperty, string> OnDataCheck { get; set; } = s => null;

        protected Type _Type;
        protected object _Value;
        private System.Collections.IEnumerable _OptionItemsSource;
        private string _DisplayPath;
        private string _SelectedValuePath;
        private bool _IsReadOnly;
        private StringType _StringType;
        private Binding _IsEnableBinding;
        private Binding _VisibilityBinding;
        private ICommand _Command;

        public object Tag { get; set; }
        public string BindingPath
        {
            get => _BindingPath;
            set
            {
                // String != compares contents, so assigning an equal string from another instance
                // raises no notification.
                if (value != _BindingPath)
                {
                    _BindingPath = value;
                    this.OnPropertyChanged(nameof(BindingPath));
                }
            }
        }

        public string DisplayName
        {
            get => _DisPlayName;
            set
            {
                if (value != _DisPlayName)
                {
                    _DisPlayName = value;
                    this.OnPropertyChanged(nameof(DisplayName));
                }
            }
        }

        /// <summary>
        /// A stored string or NormalIconType is passed to NormalIcon.CreateIcon on every read, and
        /// any other object, including null, is returned unchanged. The setter only stores the raw
        /// value and raises no PropertyChanged.
        /// </summary>
        public object Icon
        {
            get
            {
                if (_icon is string name)
                {
                    return NormalIcon.CreateIcon(name);
                }
                else if (_icon is NormalIconType type)
                {
                    return NormalIcon.CreateIcon(type);
                }
                else
                {
                    return _icon;
                }
            }
            set => _icon = value;
        }

        public Type Type
        {
            get => _Type;
            set
            {
                if (value != _Type)
                {
                    _Type = value;
                    this.OnPropertyChanged(nameof(Type));
                }
            }
        }

        /// <summary>
        /// != on object compares references, so assigning a newly boxed 5 over a stored boxed 5
        /// still raises PropertyChanged, unlike the typed Value of AutoViewProperty&lt;T&gt;.
        /// </summary>
        public object Value
        {
            get => _Value;
            set
            {
                if (value != _Value)
                {
                    _Value = value;
                    this.OnPropertyChanged(nameof(Value));
                }
            }
        }

        /// <summary>
        /// ColumnSpan, RowSpan and Tag are plain auto-properties, so changing them raises no
        /// notification.
        /// </summary>
        public int ColumnSpan { get; set; } = 1;
        public int RowSpan { get; set; } = 1;
        public IEnumerable OptionItemsSource
        {
            get => _OptionItemsSource;
            set
            {
                if (value != _OptionItemsSource)
                {
                    _OptionItemsSource = value;
                    this.OnPropertyChanged(nameof(OptionItemsSource));
                }
            }
        }

        public string DisplayMemberPath
        {
            get => _DisplayPath;
            set
            {
                if (value != _DisplayPath)
                {
                    _DisplayPath = value;
                    this.OnPropertyChanged(nameof(DisplayMemberPath));
                }
            }
        }

        public string SelectedValuePath
        {
            get => _SelectedValuePath;
            set
            {
                if (value != _SelectedValuePath)
                {
                    _SelectedValuePath = value;
                    this.OnPropertyChanged(nameof(SelectedValuePath));
                }
            }
        }

        public bool IsReadOnly
        {
            get => _IsReadOnly;
            set
            {
                if (value != _IsReadOnly)
                {
                    _IsReadOnly = value;
                    this.OnPropertyChanged(nameof(IsReadOnly));
                }
            }
        }

        public StringType StringType
        {
            get => _StringType;
            set
            {
                if (value != _StringType)
                {
                    _StringType = value;
                    this.OnPropertyChanged(nameof(StringType));
                }
            }
        }

        /// <summary>
        /// The != check on Binding objects compares references, so only a different Binding
        /// instance counts as a change, even when its settings are equal.
        /// </summary>
        public Binding IsEnableBinding
        {
            get => _IsEnableBinding;
            set
            {
                if (value != _IsEnableBinding)
                {
                    _IsEnableBinding = value;
                    this.OnPropertyChanged(nameof(IsEnableBinding));
                }
            }
        }

        public Binding VisibilityBinding
        {
            get => _VisibilityBinding;
            set
            {
                if (value != _VisibilityBinding)
                {
                    _VisibilityBinding = value;
                    this.OnPropertyChanged(nameof(VisibilityBinding));
                }
            }
        }

        public ICommand Command
        {
            get => _Command;
            set
            {
                if (value != _Command)
                {
                    _Command = value;
                    this.OnPropertyChanged(nameof(Command));
                }
            }
        }
    }

}
