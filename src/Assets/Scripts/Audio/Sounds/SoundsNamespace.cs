// The namespace of the sound scripts, named in the usings of the bear's installer, the swamp boss's head and Lykho's
// sphere; what they play comes from Models.FmodAudioData and AudioManagerFmod.
namespace Sounds { }
