/// <summary>
/// Player variant that reuses the base health-slider behaviour unchanged.
/// </summary>
public class UIPlayerManager : UIActorManager { }
