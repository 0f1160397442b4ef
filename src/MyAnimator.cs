using UnityEngine;
using System.Linq;//uses linq (language integrated query)

public static class MyAnimator
{
    /// <summary>
    /// Returns an empty string, never null, when the layer plays no clip.
    /// </summary>
    public static string GetCurrentName(this Animator animator, int layer = 0)
    {
        var clip = GetCurrentClip(animator, layer);
        return clip == null? string.Empty :clip.name;
    }
    
    public static AnimationClip GetCurrentClip(this Animator animator, int layer = 0)
    {
        var clipInfo = animator.GetCurrentAnimatorClipInfo(layer);
        // Only the first clip of the layer is taken, even while several clips blend.
        return clipInfo.Length == 0? null : clipInfo[0].clip;
    }
    
    //length of animation need for invoke methods or match animations and actions etc.
    public static float GetDuration(this Animator animator, string clipName)
    {
        // Throws NullReferenceException when no clip has this name, so pass a clip name, not a
        // state name.
        return animator.GetClipByName(clipName).length;
    }
    
    //animation clip by name
    public static AnimationClip GetClipByName(this Animator animator, string name)
    {
        // Needs an exact, case-sensitive match among every clip in the controller.
        return animator.runtimeAnimatorController.animationClips.FirstOrDefault(x => x.name == name);
    }
}
