/// <summary>
/// Names of the navigation buttons: next, back, question and accept.
/// </summary>
public class NavigationKeyStorage
{
    public const string Next = "Next Button";
    public const string Back = "Back Button";
    public const string Question = "Question Button";
    public const string Accept = "Accept Button";
}
