/*
 * Subclasses CShipInfoComponentGeneral with an empty body, inheriting all of its behaviour
 * unchanged.
 */
using MelveLio;

public class WrapperCShipInfoComponentGeneral : CShipInfoComponentGeneral
{
}
