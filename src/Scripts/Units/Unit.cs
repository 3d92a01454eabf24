using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[Serializable]
public class Unit : SyncPosition
{
    public string m_id;
    public bool m_poolUnit; //whether this unit is stored in pools (enemies)
    public bool m_ignoreInFreeDemo;
    public string m_displayName;
    public string m_description;
    public SyncColliderCircle m_circleCollider;
    public int m_maxHP;
    public int m_overlayHP;
    public Vector3 m_statusBarOffset;
    public Vector2 m_statusBarSize = new Vector2(100, 20);
    public PlacementMode m_placementMode; //how this unit gets placed (whether it needs a floor tile to stand on, etc.)
    public bool m_facingHandledInAnimation; //whether rotating unit should be handled in the animator instead of in this class
    public bool m_facingUsesFloatDirection; //whether the animator uses a float direction param instead of one bool per facing
    public bool m_hasAnimVariant; //whether this unit has a second set of animations, and a "useB" param in the animator
    public bool m_selectable; //whether this unit is selectable by the player with a mouse cursor (clickable or hoverable)

    public float m_deathTime; //how long after unit dies is it deactivated (because of death animation)
    public AudioData m_deathSound;

    public List<AnimParams> m_animBoolsToReset; //bools to reset when unit respawns from pool

    public SpriteRenderer m_spriteRenderer;
    public Animator m_animator;

    public List<Transform> m_cakeAttachPoints;

    public float m_flashTime = 0.125f;
    public Color m_flashColor = new Color(0.55f, 1.0f, 0.55f, 0.88f);
    protected bool m_flashForward = true;

    public const float C_STATUS_BAR_Z_OFFSET = -4f;
    protected bool m_initialized;
    protected bool m_flashing;
    protected float m_flashTimer;
    protected bool m_selected;
    protected int m_currentCakeAttachIndex;

    public float m_extraZOffset; //how much extra z offset should be added on top of the y offset (for 2.5D placement sorting)

    [NonSerialized] public List<Buff> m_buffs = new List<Buff>();

    public int m_tag { get; protected set; } //each object gets a unique number tag (SID tag for synced objects other than players; user tag for player owned objects)
    public bool m_isAlive { get; protected set; }
    public int m_currentHP { get; protected set; }
    public HPBar m_HPBar { get; protected set; }

    public FVector2 m_facing { get; protected set; }
    public float m_deactivationTime { get; protected set; } //how long after this unit dies until it gets deactivated (to let death animations play)
    public bool m_cleanedUp { get; protected set; } //whether this unit has already gone through cleanup
    public float m_currentDeathTime { get; private set; } //how long after unit dies is it deactivated (because of death animation)

    public bool m_invulnerable { get; protected set; }
    public bool m_stunned { get; protected set; }

    public List<VisualFX> m_attachedVFX { get; private set; } //VFX that are attached to this unit and fade out

    protected virtual void Awake()
    {
        InitializeProperties();

        //figure out position of the HPBar, put it at the correct offset
        if (m_maxHP > 0)
        {
            // Units with m_maxHP of 0 never look up an HP bar, so m_HPBar stays null for them.
            m_HPBar = gameObject.GetComponentInChildren<HPBar>();
            if (m_HPBar)
            {
                RectTransform rect = m_HPBar.GetComponent<RectTransform>();
                rect.localPosition = new Vector3(m_statusBarOffset.x, m_statusBarOffset.y, m_statusBarOffset.z + C_STATUS_BAR_Z_OFFSET);
                rect.sizeDelta = m_statusBarSize;
                m_HPBar.SetMaxValue(m_maxHP, m_overlayHP); //set with 2 parameters in case full health current should not double as full health overlay
                m_HPBar.SetCurrentValue(m_currentHP);
            }
        }

        if (m_circleCollider == null)
        {
            print("ERROR " + name + " does not have a SyncColliderCircle set up.");
        }
    }

    public virtual void Initialize(bool recalculatePaths = true)
    {
        // This guard stops repeated calls from adding the same renderers to m_meshes twice.
        if (m_initialized)
        {
            return;
        }

        //set the Tint color for all meshes for this unit
        List<GameObject> children = Util.AllChildren(gameObject);
        children.Add(gameObject); //also include parent
        for (int i = 0; i < children.Count; i++)
        {
            Renderer rend = children[i].GetComponent<Renderer>();
            // Sprites are tinted through m_spriteRenderer.color in SetRendererTintColor, not
            // through the "_Tint" material property.
            if (rend && !(rend is SpriteRenderer) && !(rend is LineRenderer))
            {
                m_meshes.Add(rend);
            }
        }

        //some units have variant animation params that use opposite set of animations (gem rocks, cars, etc.)
        if (m_hasAnimVariant)
        {

            // Random.Range with int bounds excludes the upper bound, so this is an even 0/1
            // choice.
            int variant = UnityEngine.Random.Range(0, 2);
            AnimationSystem.SetParamBool(m_animator, AnimParams.useB, variant == 1);

        }

        m_initialized = true;
    }

    protected virtual void InitializeProperties()
    {
        m_currentHP = m_maxHP;
        m_isAlive = true;
        m_facing = FVector2.right;
        m_cleanedUp = false;
        m_selected = false;
        m_invulnerable = false;
        m_stunned = false;
        m_attachedVFX = new List<VisualFX>();
        m_flashing = false;
        m_currentCakeAttachIndex = 0;
        // This restores the delay that an immediate Remove may have zeroed on a pooled unit.
        m_currentDeathTime = m_deathTime;
    }

    public virtual void FrameUpdate()
    {
        if (m_flashing)
        {
            UpdateFlashingState();
        }
    }

    public virtual void Think()
    {
        for (int i = 0; i < m_buffs.Count; i++)
        {
            if (m_buffs[i] is StructureBuff) //structure buffs are handled from StructureUnit's think function
            {
                continue;
            }
            else if (m_buffs[i] is EnemyBuff) //enemy buffs are handled from Enemy's think function
            {
                continue;
            }
            else
            {
                m_buffs[i].Think();
            }
        }
    }

    public void SetTag(int tag)
    {
        m_tag = tag;
        // Folding the tag into the object name makes each instance distinguishable in the
        // hierarchy.
        gameObject.name = m_id + " #" + m_tag;
    }

    public virtual void OnClick()
    {
    }

    public void SetCleanedUp()
    {
        m_cleanedUp = true;
    }

    //unit can override to perform actions when it dies, but make sure to call parent method too
    public virtual void Remove(bool immediate = false)
    {
        if (m_selected)
        {
            UnitSelection.Get().ForceDeselect();
        }

        m_isAlive = false;

        if (immediate)
        {
            m_currentDeathTime = 0;
        }

        //remove all buffs
        for (int i = m_buffs.Count - 1; i >= 0; i--)
        {
            if (m_buffs[i])
            {
                m_buffs[i].Remove();
            }
        }

        //detach all attached VFX
        for (int i = 0; i < m_attachedVFX.Count; i++)
        {
            if (m_attachedVFX[i])
            {
                VFXManager.Get().DetachVFXFromUnit(m_attachedVFX[i]);
            }
        }

        // A death time of 0, whether set in the data or forced by immediate, deactivates at once.
        // Otherwise only the HP bar is hidden and deactivation is left to the death delay.
        if (m_currentDeathTime == 0)
        {
            Deactivate();
        }
        else if (m_HPBar)
        {
            m_HPBar.SetVisible(false);
        }

        // The died registration runs in both paths, after buffs and VFX have been detached.
        UnitSystem.Get().RegisterUnitDied(this);
    }

    public virtual void Die()
    {
        AnimationSystem.SetParamBool(m_animator, AnimParams.dead, true);
        AudioEngine.Play(m_deathSound);
        Remove();
    }

    public virtual void Deactivate()
    {
        gameObject.SetActive(false);
    }

    //resets stats for a unit that is about to be reused from the pool
    public virtual void Reset()
    {
        // The reset order matters here. Properties are reset before reactivation, then the variant
        // is re-rolled, the HP bar is refreshed, and the listed animator bools and all tints are
        // cleared.
        InitializeProperties();
        gameObject.SetActive(true);

        //some units have variant animation params that use opposite set of animations (gem rocks, cars, etc.)
        if (m_hasAnimVariant)
        {
            int variant = UnityEngine.Random.Range(0, 2);
            AnimationSystem.SetParamBool(m_animator, AnimParams.useB, variant == 1);
        }

        if (m_HPBar)
        {
            m_HPBar.SetCurrentValue(m_currentHP);
            m_HPBar.SetVisible(true);
        }

        //reset animator bools
        for (int i = 0; i < m_animBoolsToReset.Count; i++)
        {
            AnimationSystem.SetParamBool(m_animator, m_animBoolsToReset[i], false);
        }

        ClearAllTintColors();
    }

    //FACING

    public void SetFacing(FVector2 facing)
    {
        // In bool mode the old facing's bool is cleared first. Without that, two direction bools
        // would stay true at once.
        if (m_facingHandledInAnimation && !m_facingUsesFloatDirection)
        {
            AnimationSystem.SetParamBool(m_animator, GetFacingParamFromFacing(m_facing), false);
        }

        m_facing = facing;

        if (m_facingHandledInAnimation && !m_facingUsesFloatDirection)
        {
            AnimationSystem.SetParamBool(m_animator, GetFacingParamFromFacing(facing), true);
        }

        if (m_facingHandledInAnimation && m_facingUsesFloatDirection)
        {
            AnimationSystem.SetParamFloat(m_animator, AnimParams.direction, GetFacingFloatFromFacing(facing));
        }

        if (!m_facingHandledInAnimation)
        {
            SetFacingFromAngle(Util.ConvertFacingToEulerAngles(facing).z);
        }
    }

    public AnimParams GetFacingParamFromFacing(FVector2 facing)
    {
        if (facing == FVector2.up)
            return AnimParams.up;
        else if (facing == FVector2.down)
            return AnimParams.down;
        else if (facing == FVector2.left)
            return AnimParams.left;
        else if (facing == FVector2.right)
            return AnimParams.right;
        // Any non-cardinal facing falls back to right.
        return AnimParams.right; //default value
    }

    public float GetFacingFloatFromFacing(FVector2 facing)
    {
        // The float mapping runs clockwise: up 0, right 1, down 2, left 3.
        if (facing == FVector2.up)
            return 0;
        else if (facing == FVector2.down)
            return 2;
        else if (facing == FVector2.left)
            return 3;
        else if (facing == FVector2.right)
            return 1;
        return 1; //default value
    }

    public virtual void SetFacingFromAngle(FixedPoint angle)
    {
        // This normalizes the angle to [0, 360), so -90 becomes 270.
        angle %= 360;
        if (angle < 0)
        {
            angle += 360;
        }

        transform.eulerAngles = new Vector3(0f, 0f, (float)angle);

        Vector3 yAxis = transform.localScale;
        float direction = 1.0f;
        // Between 90 (exclusive) and 270 (inclusive) the y scale is flipped, so the unit is
        // mirrored instead of drawn upside-down.
        if (angle > 90 && angle <= 270)
        {
            transform.localScale = new Vector3(yAxis.x, Mathf.Abs(yAxis.y) * -1, yAxis.z);
            direction = -1;
        }
        else
        {
            transform.localScale = new Vector3(yAxis.x, Mathf.Abs(yAxis.y), yAxis.z);
        }

        if (m_HPBar)
        {
            Vector3 hpBarScale = m_HPBar.transform.localScale;
            // The y flip combined with the rotation mirrors children horizontally. Giving the HP
            // bar the same sign on x undoes that mirroring.
            hpBarScale.x = Mathf.Abs(hpBarScale.x) * direction;
            m_HPBar.transform.localScale = hpBarScale;
        }
    }

    //DEACTIVATION

    public void SetDeactivationTime(float time)
    {
        m_deactivationTime = time;
    }

    //DAMAGE & HP

    public void TakeDamage(int amount)
    {
        TakeDamage(amount, null, DamageType.normal);
    }

    /// <summary>
    /// A negative amount heals. It skips the invulnerability check and the overkill cap, and the
    /// final clamp stops it from rising above m_maxHP.
    /// </summary>
    public virtual void TakeDamage(int amount, Unit caster, DamageType dmgType, bool ignoreInvulnerable = false)
    {
        if (!m_isAlive)
        {
            return;
        }

        // Returning here keeps a zero hit from reaching UpdateHP, which would otherwise call Die
        // again on a unit already at 0 HP.
        if (amount == 0)
        {
            return;
        }

        if (amount > 0 && m_invulnerable && !ignoreInvulnerable)
        {
            return;
        }

        //prevent overkill
        if (amount > 0)
        {
            // This cap means structures are only credited with HP actually removed. For example,
            // 50 damage on a unit with 30 HP credits 30.
            amount = Mathf.Min(amount, m_currentHP);
        }

        if (caster && caster is StructureUnit)
        {
            StructureUnit structureCaster = caster as StructureUnit;
            structureCaster.AddDamageDealt(amount, dmgType);
        }

        m_currentHP = Mathf.Clamp(m_currentHP - amount, 0, m_maxHP);
        UpdateHP();
    }

    public void SetHP(int hp)
    {
        m_currentHP = Mathf.Clamp(hp, 0, m_maxHP);
        UpdateHP();
    }

    /// <summary>
    /// Lowering the max caps the current value. Going from 100 to 60 with 80 HP leaves 60. A max of
    /// 0 therefore ends in Die through UpdateHP.
    /// </summary>
    public void SetMaxHP(int hp)
    {
        m_maxHP = hp;
        m_currentHP = Mathf.Min(m_maxHP, m_currentHP);

        if (m_HPBar)
        {
            m_HPBar.SetMaxValue(m_maxHP, m_overlayHP);
        }

        UpdateHP();
    }

    protected virtual void UpdateHP()
    {
        if (m_HPBar)
        {
            m_HPBar.SetCurrentValue(m_currentHP);
        }

        // Die runs Remove, which clears m_isAlive, so later TakeDamage calls return early.
        if (m_currentHP == 0)
        {
            Die();
        }
    }

    //BUFFS

    public virtual void ApplyBuff(Buff buff)
    {

    }

    public virtual void RemoveBuff(Buff buff)
    {

    }

    public virtual void RefreshBuff(Buff buff)
    {

    }

    //DAY NIGHT

    public virtual void TransitionToDay()
    {
        StopFlashing(); //stop flashing from any potential buffs that last through transition
    }

    public virtual void TransitionToNight()
    {
    }

    //FLASHING

    public void StartFlashing()
    {
        if (m_flashing)
        {
            return;
        }
        // UpdateFlashingState divides by m_flashTime, so a zero period is nudged up to keep the
        // division finite.
        if (m_flashTime == 0)
        {
            m_flashTime += 0.001f;
        }

        m_flashing = true;
        m_flashTimer = 0;
        m_flashForward = true;
    }

    public void StopFlashing()
    {
        if (!m_flashing)
        {
            return;
        }
        m_flashing = false;
        // Setting the "Flashing" entry to white rather than removing it has the same effect, since
        // white subtracts nothing in GetTintColor.
        SetTintColor(Color.white, "Flashing");
    }

    /// <summary>
    /// Triangle wave between white and m_flashColor. The timer wraps by subtracting m_flashTime and
    /// flips direction. With m_flashTime 0.125 and a timer of 0.05, the forward pass gives 0.4 and
    /// the backward pass gives 0.6.
    /// </summary>
    private void UpdateFlashingState()
    {
        m_flashTimer += Time.deltaTime;
        if (m_flashTimer > m_flashTime)
        {
            m_flashTimer -= m_flashTime;
            m_flashForward = !m_flashForward;
        }

        float flashAmount;
        if (m_flashForward)
        {
            flashAmount = m_flashTimer / m_flashTime;
        }
        else
        {
            flashAmount = (m_flashTime - m_flashTimer) / m_flashTime;
        }

        SetTintColor(Color.Lerp(Color.white, m_flashColor, flashAmount), "Flashing");
    }

    //SELECTION

    /// <summary>
    /// Should be called when unit's selected state is about to change.
    /// </summary>
    /// <param name="selected">Unit's new selected state</param>
    public virtual void SetSelected(bool selected)
    {
        m_selected = selected;
    }

    //INVULNERABILITY

    public void UpdateInvulnerability()
    {
        // The flag is recomputed from scratch, so removing one buff keeps it set while any other
        // buff still grants it.
        m_invulnerable = false;
        for (int i = 0; i < m_buffs.Count; i++)
        {
            if (m_buffs[i].m_invulnerable)
            {
                m_invulnerable = true;
                break;
            }
        }
    }

    public void UpdateStunned()
    {
        // The flag is recomputed from scratch, so removing one buff keeps it set while any other
        // buff still grants it.
        m_stunned = false;
        for (int i = 0; i < m_buffs.Count; i++)
        {
            if (m_buffs[i].m_stunned)
            {
                m_stunned = true;
                break;
            }
        }
    }

    //BUFFS

    public Buff GetBuff(string id)
    {
        // This returns the first buff with a matching id, or null when none matches.
        for (int i = 0; i < m_buffs.Count; i++)
        {
            if (m_buffs[i].m_id == id)
            {
                return m_buffs[i];
            }
        }
        return null;
    }

    //VFX

    public void AttachVFXToUnit(VisualFX vfx)
    {
        vfx.transform.localPosition = new Vector2();
        // Passing false keeps the zeroed local position, so the VFX sits at the unit's origin.
        vfx.transform.SetParent(transform, false);
        m_attachedVFX.Add(vfx);
    }

    //TINT COLOR

    private List<Renderer> m_meshes = new List<Renderer>();
    private Dictionary<string, Color> m_tintColors = new Dictionary<string, Color>(); //stores colors set by various effects (flashing, decaying, tower boost, etc.)

    public void SetTintColor(Color color, string name)
    {
        m_tintColors[name] = color;
        SetRendererTintColor();
    }

    public void ClearTintColor(string name)
    {
        m_tintColors.Remove(name);
        SetRendererTintColor();
    }

    public void ClearAllTintColors()
    {
        m_tintColors = new Dictionary<string, Color>();
        SetRendererTintColor();
    }

    private void SetRendererTintColor()
    {
        Color tintColor = GetTintColor();
        if (m_meshes.Count > 0)
        {
            for (int i = 0; i < m_meshes.Count; i++)
            {
                m_meshes[i].material.SetColor("_Tint", tintColor);
            }
        }
        if (m_spriteRenderer)
        {
            m_spriteRenderer.color = tintColor;
        }
    }

    /// <summary>
    /// Tints combine by subtraction: each entry lowers every channel by its distance from white. An
    /// empty set gives white, and one entry comes back unchanged. Two entries with red 0.5 give red
    /// 1 - 0.5 - 0.5 = 0.
    /// </summary>
    public Color GetTintColor()
    {
        Color tintColor = Color.white;

        foreach (var pair in m_tintColors)
        {
            Color color = pair.Value;
            tintColor.r -= (1f - color.r);
            tintColor.g -= (1f - color.g);
            tintColor.b -= (1f - color.b);
            tintColor.a -= (1f - color.a);
        }

        return tintColor;
    }

    //CAKE

    public Transform NextCakeAttachPoint()
    {
        // This returns null once every attach point has been handed out. The index only goes back
        // to 0 in InitializeProperties.
        Transform point = null;
        if (m_currentCakeAttachIndex < m_cakeAttachPoints.Count)
        {
            point = m_cakeAttachPoints[m_currentCakeAttachIndex];
            m_currentCakeAttachIndex++;
        }
        return point;
    }
}
