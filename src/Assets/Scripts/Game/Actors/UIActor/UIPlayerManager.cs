public class UIPlayerManager : UIActorManager { }
