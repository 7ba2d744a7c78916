/*
 * Ship type description that extends the base XML parse with the prefab, name, speed, size and
 * type attributes, an optional construction cost child, and repair factors. Parsing runs from the
 * constructor.
 */
using Dralavia.Xml;


public class CEntityDescriptionShip : CEntityDescription
{
	public string PrefabName;
	public float  Speed = 1.0f;
	public CRTypes.EShipSize size;
	public CRTypes.EShipType type;
	public string Name;
	public CConstructionDescription constructionDesc;
	/// <summary>
	/// The 0.25 defaults remain only when the node has no repair attributes.
	/// </summary>
	public float RepairFactor = 0.25f;
	public float RepairVCFactor = 0.25f;

	public CEntityDescriptionShip( Dralavia.Xml.XmlNode _node )
	{
		FromXmlNode( _node );
	}
	
	public override void FromXmlNode( Dralavia.Xml.XmlNode _Node )
	{
		base.FromXmlNode( _Node );

		XmlHelper.ParseString( _Node, "prefab", out PrefabName );
		XmlHelper.ParseString( _Node, "name", out Name );
		XmlHelper.ParseFloat(_Node, "speed", out Speed);
		
		string size;
		XmlHelper.ParseString( _Node, "size", out size );
		this.size = CRTypes.ParseShipSize(size);
		
		string type;
		XmlHelper.ParseString( _Node, "type", out type );
		this.type = CRTypes.ParseShipType( type );
		
		//parse construction cost
		Dralavia.Xml.XmlNode constructionNode = _Node.ChildNodes.GetNamedItem( "construction" );
		if( constructionNode != null )
		{
			constructionDesc = new CConstructionDescription( constructionNode );
		}
		
		// A repair attribute sets both factors, so the VC factor follows it unless repair_vc is
		// also given; for example, repair=0.5 alone gives 0.5 for both.
		if( ( ( XmlElement )_Node ).HasAttribute( "repair" ) )
		{
			XmlHelper.ParseFloat(_Node, "repair", out RepairFactor);
			RepairVCFactor = RepairFactor;
		}

		// This check runs after the repair branch, so an explicit repair_vc overrides the copied
		// value.
		if (((XmlElement)_Node).HasAttribute("repair_vc"))
		{
			XmlHelper.ParseFloat(_Node, "repair_vc", out RepairVCFactor);
		}
	}
}
