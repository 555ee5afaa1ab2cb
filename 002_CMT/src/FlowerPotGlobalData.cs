/// <summary>
/// Static shared state for the flower pot screens: the pot array and the index of the selected pot,
/// which is -1 when no pot is selected.
/// </summary>
public class FlowerPotGlobalData {

    public static int SelectFlowerIndex {
        get { return m_SelectFlowerIndex; }
    }

    public static void SetFlowerPotInfos( FlowerPotInfo[] infos )
    {
        m_FlowerPotInfos = infos;
    }

    public static void SetFlowerPotInfo(FlowerPotInfo info)
    {
        // Pot ids start at 1, so id 1 goes to slot 0. Ids outside 1 to FLOWER_POT_MAX are ignored.
        int index = info.m_Id - 1;
        if (index < 0 || index >= FlowerPotInfo.FLOWER_POT_MAX)
            return;

        m_FlowerPotInfos[index] = info;
    }

    public static FlowerPotInfo GetFlowerPotInfo(int index)
    {
        // A missing array or an out-of-range index gives a default FlowerPotInfo instead of an
        // error.
        if (m_FlowerPotInfos == null)
            return default(FlowerPotInfo);

        if (index < 0 || index >= m_FlowerPotInfos.Length)
            return default(FlowerPotInfo);

        return m_FlowerPotInfos[index];
    }

    public static void SelectedFlowerPot( int index )
    {
        m_SelectFlowerIndex = index;
    }

    public static void CancelFlowerPot()
    {
        m_SelectFlowerIndex = -1;
    }

    private static int m_SelectFlowerIndex = -1;
    private static FlowerPotInfo[] m_FlowerPotInfos;
}
