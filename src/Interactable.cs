/// <summary>
/// Something a switch (InteractionHandler) can act on: CanInteract says whether it may, with the
/// message to show when not; OnInteract acts.
/// </summary>
public interface Interactable
{
    void OnInteract();

    (bool, string) CanInteract();
}
