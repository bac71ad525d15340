/// <summary>
/// The game's text field: the kit field as is.
/// </summary>
public class UITextFieldEx : UITextField
{
}
