using HarborMaster;
/// <summary>
/// data class 
/// </summary>
public class CProducedResource
{
    /// <summary>
    /// Initializes a new instance of the <see cref="CProducedResource"/> class.
    /// </summary>
    /// <param name="resource">The resource.</param>
    /// <param name="producer">The producer.</param>
    public CProducedResource(CResourceItemData resource, CEntity producer)
    {
        // Both references are set once here and are only readable afterwards.
        m_Resource = resource;
        m_Producer = producer;
    }

    /// <summary>
    /// The data which resource the player gets.
    /// </summary>
    private CResourceItemData m_Resource;

    /// <summary>
    /// The entity which delivered the produced resource to the player.
    /// </summary>
    private CEntity m_Producer;

    /// <summary>
    /// Read-only access, so a produced resource keeps its resource and producer.
    /// </summary>
    public CResourceItemData ResourceData { get { return m_Resource; } }
    public CEntity Producer { get { return m_Producer; } }
}
