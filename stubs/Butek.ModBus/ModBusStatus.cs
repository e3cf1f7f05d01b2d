/*
 * Stand-in for the maker's ModBus library: the status of one exchange. No member of it is used.
 */
namespace Butek.ModBus
{
    public enum ModBusStatus
    {
    }
}
