#region

using HarborMaster;

#endregion

namespace HarborMaster
{
	/// <summary>
	/// Used to show single sprites as tutorial
	/// </summary>
	public class CTutorialDialogLogic : CDialog
	{
		#region MEMBER

		/// <summary>
		/// Set in OnParams; OnStart and OnEnd read it without a null check, so params must be
		/// supplied before either runs.
		/// </summary>
		CTutorialDialogLogicParams m_Params;

		#endregion

		#region CONSTRUCTION

		/// <summary>
		/// Initializes a new instance of the <see cref="CTutorialDialogLogic"/> class.
		/// </summary>
		public CTutorialDialogLogic() : base()
		{
			// Name of the scene this dialog loads.
			Scene = "TutorialDialog";
		}

		#endregion

		#region IMPLEMENTATION

		/// <summary>
		/// Called to inject the parameters data object
		/// </summary>
		/// <param name="_Params">Parameters to use</param>
		public override void OnParams(CLogicParams _Params)
		{
			base.OnParams(_Params);
			m_Params = _Params as CTutorialDialogLogicParams;
		}

		/// <summary>
		/// Logic start
		/// </summary>
		public override void OnStart()
		{
			base.OnStart();

			CGuiImage image = FindElement("TutorialImage") as CGuiImage;
			// The sprite is chosen by name from the params, so one dialog scene can show any
			// tutorial picture.
			image.Sprite.spriteId = image.Sprite.GetSpriteIdByName(m_Params.SpriteName);
		}

		/// <summary>
		/// Logic end
		/// </summary>
		public override void OnEnd()
		{
			base.OnEnd();

			// Only node-triggered tutorials have a node; it is told once the dialog closes.
			if (null != m_Params.TutDialogNode)
			{
				m_Params.TutDialogNode.SetDialogShown();
			}
		}

		#endregion
	}
}
