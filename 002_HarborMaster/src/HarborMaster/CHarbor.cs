/*
 * Holds the harbor's name and grid level with change notifications, plus its excavatable spawner.
 * It converts name and level to and from CSerializedHarbor.
 */
using System;

namespace HarborMaster
{
	public class CHarbor
	{
		public CDralaviaGenericDelegate<Action<int, int>> delegateGridLevelChanged;

		public CDralaviaGenericDelegate<Action<string>> delegateHarborNameChanged;

		private string mHarborName = string.Empty;

		private int mGridLevel;

		private CExcavatableSpawner mExcavatableSpawner = new CExcavatableSpawner();

		public CExcavatableSpawner excavatableSpawner {
			get {
				return this.mExcavatableSpawner;
			}
		}

		/// <summary>
		/// Resets the fields directly, so no change delegate fires.
		/// </summary>
		public void Clear()
		{
			this.mHarborName = string.Empty;
			this.mGridLevel = 0;
		}

		public string HarborName {
			get {
				return this.mHarborName;
			}
			set {
				// Null or empty names are ignored, and longer names are cut to 20 characters. The
				// delegate fires with the stored name on every accepted set, even one that leaves
				// the name unchanged.
				if (!string.IsNullOrEmpty(value)) {
					this.mHarborName = value;
					if (this.mHarborName.Length > 20) {
						this.mHarborName = this.mHarborName.Substring(0, 20);
					}
					if (this.delegateHarborNameChanged != null && this.delegateHarborNameChanged.Valid) {
						this.delegateHarborNameChanged.Invoke(this.mHarborName);
					}
				}
			}
		}

		/// <summary>
		/// Return the harbor's grid level.
		/// </summary>
		public int GridLevel {
			get {
				return this.mGridLevel;
			}
			set {
				if (this.mGridLevel != value) {
					if (this.delegateGridLevelChanged != null && this.delegateGridLevelChanged.Valid) {
						// Fires before the field is updated, so handlers get the old and new level
						// as arguments while GridLevel still returns the old one.
						this.delegateGridLevelChanged.Invoke(this.mGridLevel, value);
					}
					this.mGridLevel = value;
				}
			}
		}

		public CSerializedHarbor Serialize()
		{
			CSerializedHarbor cSerializedHarbor = new CSerializedHarbor();
			cSerializedHarbor.harborName = this.mHarborName;
			cSerializedHarbor.gridLevel = this.mGridLevel;
			return cSerializedHarbor;
		}

		public void DeSerialize(CSerializedHarbor _data)
		{
			// Goes through the setters so listeners are notified; an empty saved name keeps the
			// current name.
			this.HarborName = _data.harborName;
			this.GridLevel = _data.gridLevel;
		}
	}
}
