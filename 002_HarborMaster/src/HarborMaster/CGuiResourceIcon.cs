/*
 * Drives a resource icon made of a text box and an image that can be swapped for a collectable
 * variant. It tracks which image is active so later sprite changes land on the visible one.
 */
using UnityEngine;

namespace HarborMaster
{
	public class CGuiResourceIcon : MonoBehaviour
	{
		public CGuiElement RootElement;

		public CGuiTextBox ResourceTextBox;

		public CGuiImage ResourceImage;

		public CGuiImage ResourceImageCollectable;

		public CGuiButton RCButton;

		private CGuiImage m_resourceImageInUse;

		/// <summary>
		/// Must run before GetResourceImage or SetImage; until then GetResourceImage returns null
		/// and SetImage does nothing.
		/// </summary>
		public void Init()
		{
			this.m_resourceImageInUse = this.ResourceImage;
			if (this.ResourceImageCollectable != null) {
				this.ResourceImageCollectable.gameObject.SetActive(false);
			}
		}

		public CGuiImage GetResourceImage()
		{
			return this.m_resourceImageInUse;
		}

		public void SwitchResourceImageToCollectable()
		{
			if (this.ResourceImageCollectable != null) {
				this.ResourceImage.gameObject.SetActive(false);
				this.ResourceImageCollectable.gameObject.SetActive(true);
				this.m_resourceImageInUse = this.ResourceImageCollectable;
			}
		}

		public void SetText(string text)
		{
			if (this.ResourceTextBox != null) {
				this.ResourceTextBox.Text = text;
			}
		}

		public void SetImage(string imageName)
		{
			if (this.GetResourceImage() != null) {
				// The sprite id is looked up through ResourceImage's sprite even after switching,
				// then applied to whichever image is in use.
				this.GetResourceImage().Sprite.spriteId = this.ResourceImage.Sprite.GetSpriteIdByName(imageName);
			}
		}
	}
}
