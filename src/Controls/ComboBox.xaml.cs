/*
 * Extends the WPF ComboBox with dependency properties for warning state, box size, popup frame,
 * arrow size and look, and per-state colours, values that styles, templates and bindings can read.
 * The constructor loads the control's markup; beyond that, the class only stores these values.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Norremex.Controls
{
	/// <summary>
	/// ComboBox.xaml 的互動邏輯
	/// </summary>
	public partial class ComboBox : System.Windows.Controls.ComboBox
	{
		public ComboBox()
		{
			// Loads the markup of ComboBox.xaml into this instance; without this call that markup
			// is never applied.
			this.InitializeComponent();
		}

		#region Property

		/// <summary>
		/// Each property here is registered with owner ComboBox, a default and no change callback
		/// or validation. Setting one just stores the value and raises the change notification that
		/// bindings and triggers watch.
		/// </summary>
		public static readonly DependencyProperty OnWarningProperty = DependencyProperty.Register("OnWarning", typeof(bool), typeof(ComboBox), new PropertyMetadata(false));
		/// <summary>
		/// XAML and bindings set values through the registered name and skip these CLR wrappers, so
		/// any logic added to the wrappers would not run for them. The name given to Register must
		/// match the property name.
		/// </summary>
		public bool OnWarning {
			get {
				return (bool)this.GetValue(OnWarningProperty);
			}
			set {
				this.SetValue(OnWarningProperty, value);
			}
		}

		/// <summary>
		/// The default is NaN, the same value WPF uses for an unset Width or Height.
		/// </summary>
		public static readonly DependencyProperty BoxWidthProperty = DependencyProperty.Register("BoxWidth", typeof(double), typeof(ComboBox), new PropertyMetadata(double.NaN));
		public double BoxWidth {
			get {
				return (double)this.GetValue(BoxWidthProperty);
			}
			set {
				this.SetValue(BoxWidthProperty, value);
			}
		}

		public static readonly DependencyProperty BoxHeightProperty = DependencyProperty.Register("BoxHeight", typeof(double), typeof(ComboBox), new PropertyMetadata(double.NaN));
		public double BoxHeight {
			get {
				return (double)this.GetValue(BoxHeightProperty);
			}
			set {
				this.SetValue(BoxHeightProperty, value);
			}
		}

		/// <summary>
		/// The default must have the exact registered type. new Thickness(0) is zero on all four
		/// sides.
		/// </summary>
		public static readonly DependencyProperty PopupMarginProperty = DependencyProperty.Register("PopupMargin", typeof(Thickness), typeof(ComboBox), new PropertyMetadata(new Thickness(0)));
		public Thickness PopupMargin {
			get {
				return (Thickness)this.GetValue(PopupMarginProperty);
			}
			set {
				this.SetValue(PopupMarginProperty, value);
			}
		}

		public static readonly DependencyProperty PopupBorderThicknessProperty = DependencyProperty.Register("PopupBorderThickness", typeof(Thickness), typeof(ComboBox), new PropertyMetadata(new Thickness(0)));
		public Thickness PopupBorderThickness {
			get {
				return (Thickness)this.GetValue(PopupBorderThicknessProperty);
			}
			set {
				this.SetValue(PopupBorderThicknessProperty, value);
			}
		}

		/// <summary>
		/// CornerRadius(0) gives square corners on all four.
		/// </summary>
		public static readonly DependencyProperty PopupCornerRadiusProperty = DependencyProperty.Register("PopupCornerRadius", typeof(CornerRadius), typeof(ComboBox), new PropertyMetadata(new CornerRadius(0)));
		public CornerRadius PopupCornerRadius {
			get {
				return (CornerRadius)this.GetValue(PopupCornerRadiusProperty);
			}
			set {
				this.SetValue(PopupCornerRadiusProperty, value);
			}
		}

		/// <summary>
		/// Brushes.Black is a frozen shared brush, so every ComboBox starts with the same
		/// unmodifiable default object.
		/// </summary>
		public static readonly DependencyProperty PopupBorderBrushProperty = DependencyProperty.Register("PopupBorderBrush", typeof(Brush), typeof(ComboBox), new PropertyMetadata(Brushes.Black));
		public Brush PopupBorderBrush {
			get {
				return (Brush)this.GetValue(PopupBorderBrushProperty);
			}
			set {
				this.SetValue(PopupBorderBrushProperty, value);
			}
		}

		/// <summary>
		/// A plain string with no check on allowed values: any text is stored, and the default is
		/// None.
		/// </summary>
		public static readonly DependencyProperty ArrowPlacementProperty = DependencyProperty.Register("ArrowPlacement", typeof(string), typeof(ComboBox), new PropertyMetadata("None"));
		public string ArrowPlacement {
			get {
				return (string)GetValue(ArrowPlacementProperty);
			}
			set {
				this.SetValue(ArrowPlacementProperty, value);
			}
		}

		/// <summary>
		/// The default is written 15.0, not 15, because it must be a double. An int default makes
		/// registration fail when the type is first initialised.
		/// </summary>
		public static readonly DependencyProperty ArrowWidthProperty = DependencyProperty.Register("ArrowWidth", typeof(double), typeof(ComboBox), new PropertyMetadata(15.0));
		public double ArrowWidth {
			get {
				return (double)this.GetValue(ArrowWidthProperty);
			}
			set {
				this.SetValue(ArrowWidthProperty, value);
			}
		}

		public static readonly DependencyProperty ArrowHeightProperty = DependencyProperty.Register("ArrowHeight", typeof(double), typeof(ComboBox), new PropertyMetadata(15.0));
		public double ArrowHeight {
			get {
				return (double)this.GetValue(ArrowHeightProperty);
			}
			set {
				this.SetValue(ArrowHeightProperty, value);
			}
		}

		/// <summary>
		/// Registered without metadata, so this and the other brush properties below default to
		/// null until set.
		/// </summary>
		public static readonly DependencyProperty ArrowBackgroundProperty = DependencyProperty.Register("ArrowBackground", typeof(Brush), typeof(ComboBox));
		public Brush ArrowBackground {
			get {
				return (Brush)this.GetValue(ArrowBackgroundProperty);
			}
			set {
				this.SetValue(ArrowBackgroundProperty, value);
			}
		}

		public static readonly DependencyProperty ArrowMouseOverBackgroundProperty = DependencyProperty.Register("ArrowMouseOverBackground", typeof(Brush), typeof(ComboBox));
		public Brush ArrowMouseOverBackground {
			get {
				return (Brush)this.GetValue(ArrowMouseOverBackgroundProperty);
			}
			set {
				this.SetValue(ArrowMouseOverBackgroundProperty, value);
			}
		}

		public static readonly DependencyProperty ArrowPressedBackgroundProperty = DependencyProperty.Register("ArrowPressedBackground", typeof(Brush), typeof(ComboBox));
		public Brush ArrowPressedBackground {
			get {
				return (Brush)this.GetValue(ArrowPressedBackgroundProperty);
			}
			set {
				this.SetValue(ArrowPressedBackgroundProperty, value);
			}
		}

		public static readonly DependencyProperty MouseOverForegroundProperty = DependencyProperty.Register("MouseOverForeground", typeof(Brush), typeof(ComboBox));
		public Brush MouseOverForeground {
			get {
				return (Brush)this.GetValue(MouseOverForegroundProperty);
			}
			set {
				this.SetValue(MouseOverForegroundProperty, value);
			}
		}

		public static readonly DependencyProperty PressedForegroundProperty = DependencyProperty.Register("PressedForeground", typeof(Brush), typeof(ComboBox));
		public Brush PressedForeground {
			get {
				return (Brush)this.GetValue(PressedForegroundProperty);
			}
			set {
				this.SetValue(PressedForegroundProperty, value);
			}
		}

		/// <summary>
		/// Nothing in this class ties WarningForeground or WarningBackground to OnWarning; setting
		/// OnWarning changes only its own value.
		/// </summary>
		public static readonly DependencyProperty WarningForegroundProperty = DependencyProperty.Register("WarningForeground", typeof(Brush), typeof(ComboBox));
		public Brush WarningForeground {
			get {
				return (Brush)this.GetValue(WarningForegroundProperty);
			}
			set {
				this.SetValue(WarningForegroundProperty, value);
			}
		}

		public static readonly DependencyProperty MouseOverBackgroundProperty = DependencyProperty.Register("MouseOverBackground", typeof(Brush), typeof(ComboBox));
		public Brush MouseOverBackground {
			get {
				return (Brush)this.GetValue(MouseOverBackgroundProperty);
			}
			set {
				this.SetValue(MouseOverBackgroundProperty, value);
			}
		}

		public static readonly DependencyProperty PressedBackgroundProperty = DependencyProperty.Register("PressedBackground", typeof(Brush), typeof(ComboBox));
		public Brush PressedBackground {
			get {
				return (Brush)this.GetValue(PressedBackgroundProperty);
			}
			set {
				this.SetValue(PressedBackgroundProperty, value);
			}
		}

		public static readonly DependencyProperty WarningBackgroundProperty = DependencyProperty.Register("WarningBackground", typeof(Brush), typeof(ComboBox));
		public Brush WarningBackground {
			get {
				return (Brush)this.GetValue(WarningBackgroundProperty);
			}
			set {
				this.SetValue(WarningBackgroundProperty, value);
			}
		}

		#endregion
	}
}
