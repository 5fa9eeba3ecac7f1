public class SpecialItemListData
{
}
