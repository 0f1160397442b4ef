// The audio managers' namespaces that the Rogue's states still name in their usings; the audio manager itself is
// Managers.AudioManagerFmod and the sound data Models.FmodAudioData.
namespace Managers.Audio.FMOD { }
