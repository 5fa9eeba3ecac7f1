// Stand-in for NGUI's UISpriteData: a named rectangle inside an atlas texture.
public class UISpriteData
{
	public string name;
	public int x;
	public int y;
	public int width;
	public int height;
}
