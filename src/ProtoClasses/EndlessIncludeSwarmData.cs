/// <summary>
/// Holds an id together with a minSTR and maxSTR pair. The constructor starts them at empty and
/// zero, and Copy returns a new instance with the same three values.
/// </summary>
public class EndlessIncludeSwarmData
{
    public string id;
    public int minSTR;
    public int maxSTR;

    public EndlessIncludeSwarmData()
    {
        id = string.Empty;
        minSTR = 0;
        maxSTR = 0;
    }

    public EndlessIncludeSwarmData Copy()
    {
        EndlessIncludeSwarmData endlessIncludeSwarmData = new EndlessIncludeSwarmData();
        endlessIncludeSwarmData.id = id;
        endlessIncludeSwarmData.minSTR = minSTR;
        endlessIncludeSwarmData.maxSTR = maxSTR;
        return endlessIncludeSwarmData;
    }
}
