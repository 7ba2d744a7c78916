/*
 * Popup that slides its background element along Y while the fade animation runs. It moves between
 * the position the element had at construction and a spot offset by the friends list fade-out
 * distance.
 */
using UnityEngine;

internal sealed class SocialElementsPopup : CRPopupObjectBase
{
  private CGuiElement m_Background;
  private Vector3 m_ShownPosition;
  private Vector3 m_HiddenPosition;

  public SocialElementsPopup(CGuiElement element) : base(element)
  {
    this.m_Background = CUnityUtils.FindScript<CGuiElement>(element.gameObject, "socialElementsBg");
    CDralaviaDebug.Assert(this.m_Background != null);
    this.m_ShownPosition = this.m_Background.transform.localPosition;
    this.m_HiddenPosition = this.m_ShownPosition + new Vector3(0f, MelveLio.CGuiFriendsList.FadeOutDistance, 0.0f);
  }

  protected override void OnUpdateAnim(float t)
  {
    base.OnUpdateAnim(t);
    if (this.m_Background == null)
      return;
    // Unity's Lerp clamps t, so 0 puts the background at the hidden spot and 1 at the shown one.
    this.m_Background.transform.localPosition = Vector3.Lerp(this.m_HiddenPosition, this.m_ShownPosition, t);
  }

  protected override void OnFadeInStart()
  {
    base.OnFadeInStart();
  }
}
