// The picture book from the master "booklist": card ids in book order.
public class daBookMaster
{
	public int[] booklist;

	public void clear() { booklist = null; }
}
