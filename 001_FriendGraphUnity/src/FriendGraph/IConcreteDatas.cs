/*
 * Reads and replaces a whole list of items of the concrete type parameter.
 */
using System.Collections.Generic;

namespace FriendGraph
{
    public interface IConcreteDatas<T_Concrete>
    {
        List<T_Concrete> GetConcreteData();

        void SetConcreteData(List<T_Concrete> concretes);
    }
}
