using UnityEngine;
using System;

namespace MelveLio
{
/// <summary>
/// Scrolling list of the shop, reward and quest screens: the clipped, paged list of CGuiList, as a
/// component of its own so the scenes can name it.
/// </summary>
[Serializable()]
[dralaviaCreateWrapper]
public class CRShopList : CGuiList
{
}
}
