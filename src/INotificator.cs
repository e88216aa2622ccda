/// <summary>
/// Shows a notification message with Notify and closes it with CloseNotify.
/// </summary>
public interface INotificator
{
    void Notify(string message);
    void CloseNotify();
}
