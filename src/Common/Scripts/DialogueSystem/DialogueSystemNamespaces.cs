// The dialogue system module's namespaces, named in the swamp boss head's usings; the boss's own dialogue state
// (IsDialogueEnd, DialogueEnd) lives on the head itself.
namespace DialogueSystem.ScriptableObjects { }
namespace DIALOGUE_SYSTEM_MODULE.Common.Scripts.DialogueSystem.Observables { }
namespace DIALOGUE_SYSTEM_MODULE.Common.Scripts.Settings { }
