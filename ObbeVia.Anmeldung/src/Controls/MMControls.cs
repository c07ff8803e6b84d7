using System.Drawing;
using System.Windows.Forms;

namespace ObbeVia.Anmeldung;

// The ObbeVia-styled controls ConfigForm is laid out with, built on the standard WinForms
// controls. ErrorText shows an error icon beside the control with the text as its tooltip.

public class MMTextBox : TextBox
{
    private readonly ErrorProvider _error = new() { BlinkStyle = ErrorBlinkStyle.NeverBlink };

    public Color BorderColor { get; set; }

    public string ErrorText
    {
        get => _error.GetError(this);
        set => _error.SetError(this, value);
    }
}

public class MMDropDown : ComboBox
{
    private readonly ErrorProvider _error = new() { BlinkStyle = ErrorBlinkStyle.NeverBlink };

    public MMDropDown()
    {
        DropDownStyle = ComboBoxStyle.DropDownList;
    }

    public Color BorderColor { get; set; }

    public ObjectCollection ItemsSource => Items;

    public string ErrorText
    {
        get => _error.GetError(this);
        set => _error.SetError(this, value);
    }

    /// <summary>Selects the item with this text; none (-1) when it is not in the list.</summary>
    public void SelectByText(string text) => SelectedIndex = Items.IndexOf(text);
}

public class MMButton : Button
{
    private Color _backColorNormal;

    public Color BackColorHover { get; set; } = SystemColors.ControlLight;

    protected override void OnMouseEnter(EventArgs e)
    {
        _backColorNormal = BackColor;
        BackColor = BackColorHover;
        base.OnMouseEnter(e);
    }

    protected override void OnMouseLeave(EventArgs e)
    {
        BackColor = _backColorNormal;
        base.OnMouseLeave(e);
    }
}

public class MMSwitch : CheckBox
{
    private Color _foreColorOff = SystemColors.GrayText;

    /// <summary>Text colour while the switch is off.</summary>
    public Color ForeColorOff
    {
        get => _foreColorOff;
        set { _foreColorOff = value; UpdateForeColor(); }
    }

    protected override void OnCheckedChanged(EventArgs e)
    {
        UpdateForeColor();
        base.OnCheckedChanged(e);
    }

    private void UpdateForeColor() => ForeColor = Checked ? SystemColors.ControlText : _foreColorOff;
}
