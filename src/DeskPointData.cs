/// <summary>
/// Holds a pair of integer indices, X and Y, for a desk point.
/// </summary>
public class DeskPointData
{
    public int indeX;
    public int indexY;

    public DeskPointData(int indexX, int indexY)
    {
        indeX = indexX;
        this.indexY = indexY;
    }
}
