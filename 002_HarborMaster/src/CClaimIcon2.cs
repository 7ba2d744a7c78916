/*
 * Drives one floating resource reward icon from spawn to removal. Awake binds the button, the
 * position syncer and a hidden amount text, and Start shows the amount and may warn that a raw
 * material is at its limit. Update claims the icon once, after the auto-claim delay or when the
 * pointer hits the button. Claim credits the resource at once and then flies the icon toward the
 * resource display. When the flight ends a sound may play and only the markedForRemoval flag is
 * set; nothing here destroys the object.
 */
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Plugins;
using Holoville.HOTween.Plugins.Core;
using HarborMaster; 
using HarborMaster.Gui;
public class CClaimIcon2 : MonoBehaviour
{
    [HideInInspector]public CGuiButton button;
    [HideInInspector]public CGuiTextBox textBox;
    [HideInInspector] public CResourceItemData itemData;
    [HideInInspector] public CIsoPositionSyncer posSyncer;
	[HideInInspector] public bool     claimed = false;
	[HideInInspector] public bool     markedForRemoval = false;
	
	/// <summary>
	/// Seconds since spawn, compared against m_TimeTillAutoClaim. That limit is 10 seconds unless
	/// DisableAutoClaim raises it to float.MaxValue, which the counter never exceeds.
	/// </summary>
	float     m_ElapsedTime=0;


    bool       m_pressable = true;
	float      m_TimeTillAutoClaim = 10f;

    public void Awake()
    {
        button = GetComponent<CGuiButton>();
        CDralaviaDebug.Assert(button != null, "CClaimIcon2 needs also a CGuiButton component!");

        posSyncer = GetComponent<CIsoPositionSyncer>();
        CDralaviaDebug.Assert(posSyncer != null, "CClaimIcon2 needs also a CIsoPositionSyncer component!");

        Transform textTransform = transform.FindChild("TextBox");
        CDralaviaDebug.Assert(textTransform != null, "CClaimIcon2 needs also a CGuiTextBox child!");
        textBox = textTransform.GetComponent<CGuiTextBox>();
        textBox.RenderActive = false;
        textBox.Enabled = false;
    }

    public void Start(){
        ShowAmountTextField();

        if (CRTypes.IsRawMaterial(itemData.type))
        {
            var currentAmount = CPlayerManager.Instance.GetResourceAmount(itemData.type);
            var maxCapacity = CPlayerManager.Instance.GetResourceLimit(itemData.type);
            // Only an exact match with the limit triggers the dialog.
            if (currentAmount == maxCapacity) {
                CDialogHelper.ShowCapacityLimitReachedDialog(itemData);
            }
        }
    }

    public bool pressable
    {
        get{ return m_pressable; }
        // Keeps the button's Enabled state in step with the flag, so setting pressable is what
        // stops the button from reacting.
        set{
            m_pressable=value;
            button.Enabled = value;
        }
    }
    
	public void DisableAutoClaim(){
		m_TimeTillAutoClaim = float.MaxValue;
	}

	
    /// <summary>
    /// Shared by all icons, so consecutive jumps alternate sides: the first call flips it to -1,
    /// the next back to 1.
    /// </summary>
    private static float s_nextJumpDirection = 1;

    public void PlayJumpAnim()
    {
        s_nextJumpDirection *= -1;

        float jumpHeight = 280f;

        // The sideways drift is between 0 and 250 units toward the current side.
        float randomOffset = Random.value * 250 * s_nextJumpDirection;
        float jumpDuration = 0.6f;

        Sequence jumpSeq = new Sequence();
        // Relative tweens move the icon up 280 over about 0.4 s, then down 280 over 0.75 s with a
        // bounce, returning it to its start height. The sideways drift below runs 0.75 s from the
        // same moment.
        jumpSeq.Append(HOTween.To(posSyncer, jumpDuration * 0.66f, new TweenParms().Prop("syncToPosition", new PlugVector3Z(jumpHeight,  EaseType.EaseOutQuad, true))));
        jumpSeq.Append(HOTween.To(posSyncer, jumpDuration * 1.25f, new TweenParms().Prop("syncToPosition", new PlugVector3Z(-jumpHeight, EaseType.EaseOutBounce, true))));
        jumpSeq.Play();
        
        HOTween.To(posSyncer, jumpDuration * 1.25f, new TweenParms().Prop("syncToPosition", new PlugVector3X( randomOffset, EaseType.Linear, true)));
	}
	
    // Update is called once per frame
    public void Update()
    {
        // While any button filter is active, the icon neither counts time nor can be claimed.
        if(CGuiButton.ButtonFilter != null) 
            return;

		// Claim sets claimed first, so later frames skip this block and the icon is claimed at
		// most once through Update.
		if(!claimed)
		{
			m_ElapsedTime += Time.deltaTime;
			if(m_ElapsedTime > m_TimeTillAutoClaim)
			{
				Claim(true); 
			}
			else if (button != null && button.HitTest(Input.mousePosition))
			{
                // Reached when the pointer is over the button; no press is needed.
                Claim(true); 
			}
		}
    }
	
	public void Claim(bool autoClaim)
	{
		claimed = true;
        pressable = false;
        // The resource is credited before the flight starts, so what happens to the icon
        // afterwards does not affect the amount.
        CMainGUI.currentInstance.AdjustResourceAmount(itemData.type, itemData.amount);
        // Turned off so the syncer no longer drives the position while the tween moves the
        // transform.
        posSyncer.syncEnabled = false;
        Vector3 targetPos = transform.localPosition;
        // Fallback target, 250 units above the icon, used when no resource display element exists
        // for this type.
        targetPos.y += 250;
        CGuiElement resGuiElement = CMainGUI.currentInstance.GetResourceGuiElement(itemData.type);
        if (resGuiElement != null)
            targetPos = resGuiElement.transform.position;

        targetPos.z = transform.localPosition.z;

        HOTween.To(transform, 1f, new TweenParms().Prop("localPosition", targetPos).Ease(EaseType.EaseOutQuad).OnComplete(OnFlyComplete));
        ShowAmountTextField();
	}
    
    private void ShowAmountTextField(){
        // Collectables never show an amount.
        if (itemData.type != CRTypes.EResourceType.COLLECTABLE){
            textBox.Text = "+"+itemData.amount;
            textBox.RenderActive = true;
            textBox.Enabled = true;
        }
    }
	
	void OnFlyComplete(){
		// VC, RC, XP and FP play the same sound; other types play none.
		switch(itemData.type){
			case CRTypes.EResourceType.VC:
				// fallthrough
			case CRTypes.EResourceType.RC:
				// fallthrough
			case CRTypes.EResourceType.XP:
				CAudioManager.Instance.Play("sfx_ing_item_hitcounter");
				break;
			case CRTypes.EResourceType.FP:
				CAudioManager.Instance.Play("sfx_ing_item_hitcounter");
				break;
			default:
				break;
		}

        MarkForRemoval();
	}
	
	public void MarkForRemoval()
	{
		markedForRemoval = true;
        pressable = false;
	}
}
