/// <summary>
/// Exposes an array of story location dialogs, a start flag, and SetDirty.
/// </summary>
public interface IDialogPrediction
{
    bool IsStartPrediction { get; }
    StoryLocationDescription.Dialog[] Dialog { get; }
    void SetDirty();
}
