/// <summary>
/// The services handed to every tutorial step and condition.
/// </summary>
public class TutorialContext
{
    public FoeEntity Foe;
    public ProfileEntity Profile;
    public TimeEntity Time;
    public PlayerInputSystemHandler Input;
    public TutorialGame Tutorial;
}
