// Stand-in for NGUI: UILabel.
/// <summary>
/// A text widget: its text and font size.
/// </summary>
public class UILabel : UIWidget
{
    public string text = "";
    public int fontSize = 16;
}
