using HarborMaster;

// Typed node contacts. The factory names are what graphs store in "factoryType" when their
// container does not use reflection.

[ContactFactory("Int Contact")]
public class CIntContact : CGenericNodeContactValue<int> {}

[ContactFactory("Bool Contact")]
public class CBoolContact : CGenericNodeContactValue<bool> {}

[ContactFactory("Float Contact")]
public class CFloatContact : CGenericNodeContactValue<float> {}

[ContactFactory("String Contact")]
public class CStringContact : CGenericNodeContactValue<string> {}

[ContactFactory("Ship Contact")]
public class CShipContact : CGenericNodeContactValue<CEntityShip> {}

[ContactFactory("Resource Contact")]
public class CResourceContact : CGenericNodeContactValue<CResourceTable> {}

[ContactFactory("Image Contact")]
public class CImageContact : CGenericNodeContactValue<Tk2dImageIdentifier> {}

[ContactFactory("Achievement Condition Contact")]
public class CAchievementConditionContact : CGenericNodeContactValue<CAchievementCondition> {}

/// <summary>
/// Value type of execution contacts (CExecContact); it carries no data.
/// </summary>
public class CExec {}
