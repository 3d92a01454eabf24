/*
 * Static helpers that drive a Unity Animator through enum values, matching each value's ToString
 * name against parameter, state or clip names. The setters and triggers first confirm that the
 * parameter exists, so a missing name is skipped without a call. A null animator, or one without a
 * controller, makes the helpers do nothing or return false or zero.
 */
using UnityEngine;


public class AnimationSystem : MonoBehaviour
{
    public static bool HasParam(Animator animator, AnimParams param)
    {
        // With no controller assigned there are no parameters to match, so the setters below skip
        // the call.
        if (animator == null || animator.runtimeAnimatorController == null)
            return false;

        for (int i = 0; i < animator.parameterCount; ++i)
        {
            // The match is an exact, case-sensitive comparison with the enum member's name.
            if (animator.parameters[i].name == param.ToString())
                return true;
        }
        return false;
    }


    public static bool HasTrigger(Animator animator, AnimTriggers trigger)
    {
        if (animator == null || animator.runtimeAnimatorController == null)
            return false;

        for (int i = 0; i < animator.parameterCount; ++i)
        {
            if (animator.parameters[i].name == trigger.ToString())
                return true;
        }
        return false;
    }


    public static void SetGlobalAnimSpeedFactor(Animator animator, float speedFactor)
    {
        if (!animator)
            return;

        // Scales playback for the whole animator: 1 is normal speed and 0 freezes it.
        animator.speed = speedFactor;
    }


    public static void SetParamFloat(Animator animator, AnimParams param, float value)
    {
        if (!animator || !HasParam(animator, param)) return;

        animator.SetFloat(param.ToString(), value);
    }


    public static void SetParamBool(Animator animator, AnimParams param, bool val)
    {
        if (!animator || !HasParam(animator, param)) return;

        animator.SetBool(param.ToString(), val);
    }


    public static void SetParamInt(Animator animator, AnimParams param, int value)
    {
        if (!animator || !HasParam(animator, param)) return;

        animator.SetInteger(param.ToString(), value);
    }


    public static void TriggerAnim(Animator animator, AnimTriggers trigger)
    {
        if (!animator || !HasTrigger(animator, trigger)) return;

        animator.SetTrigger(trigger.ToString());
    }

    public static void ResetTrigger(Animator animator, AnimTriggers trigger)
    {
        if (!animator || !HasTrigger(animator, trigger)) return;

        animator.ResetTrigger(trigger.ToString());
    }


    public static void SetState(Animator animator, AnimStates animState)
    {
        if (!animator || animator.runtimeAnimatorController == null)
            return;

        // No existence check is made here, so the state must carry exactly the enum member's name.
        animator.Play(animState.ToString());
    }


    public static float GetAnimStateLength(Animator animator, AnimStates animState)
    {
        if (!animator) return 0.0f;

        RuntimeAnimatorController rac = animator.runtimeAnimatorController;
        if (!rac) return 0.0f;

        // The length comes from the clip whose name equals the enum name, so the state and its
        // clip must share that name.
        for (int i = 0; i < rac.animationClips.Length; ++i)
        {
            if (rac.animationClips[i].name == animState.ToString())
            {
                return rac.animationClips[i].length;
            }
        }
        return 0.0f;
    }


    public static bool IsAnimatorInState(Animator animator, AnimStates animState)
    {
        if (!animator)
            return false;

        // Only layer 0's current state is compared, by short name hash, so a state that is only
        // being transitioned into does not match yet.
        return animator.GetCurrentAnimatorStateInfo(0).shortNameHash == Animator.StringToHash(animState.ToString());
    }
}
