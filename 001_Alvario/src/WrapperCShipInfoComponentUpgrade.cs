/*
 * Subclasses CShipInfoComponentUpgrade with an empty body, inheriting all of its behaviour
 * unchanged.
 */
using UnityEngine;
using MelveLio;

public class WrapperCShipInfoComponentUpgrade : CShipInfoComponentUpgrade
{
}
