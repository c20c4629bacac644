/*
 * Typed list of seats built on CollectionBase. The indexer casts stored items back to Seat, Add
 * appends, and Remove drops the last seat or does nothing when the list is empty.
 */
using System.Collections;

namespace Elrofen.Layouts
{
    public class SeatArray : CollectionBase
    {
        public SeatArray()
        {
        }
        public Seat this[int Index]
        {
            get { return ((Seat) List[Index]); }
        }
        public void Add(Seat newSeat)
        {
            List.Add(newSeat);
        }
        public void Remove()
        {
            if (Count > 0)
                List.RemoveAt(Count - 1);
        }
    }
}
