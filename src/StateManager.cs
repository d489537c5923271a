/*
 * The same state manager, using plain int values as states.
 */
namespace VLabGeneralAbility
{
    public class StateManager : BaseStateManager<int>
    {


    }
}
