/*
 * Declares an internal class whose only member is an empty constructor.
 */
using BeldaRix.DataTypes;

namespace BeldaRix.Communication
{
    class PlusBus
    {
        public PlusBus()
        {
        }
    }
}
