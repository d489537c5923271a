/*
 * Exercises BaseStateManager with a two-state enum and a counter shared by closures. Entering Idle
 * resets the counter, and each Update while Runing increments it until it passes 10, which
 * switches back to Idle and ends the loop.
 */
namespace VLabGeneralAbility
{
    class StateManagerTest
    {
        public class Test
        {
            public enum EState
            {
                Idle,
                Runing,
            }

            public class Data
            {
                public int Count { get; set; } = 0;
            }

            public static void Done()
            {
                BaseStateManager<EState> mgr = new BaseStateManager<EState>();
                Data data = new Data();
                mgr.OnChange(EState.Idle, () =>
                {
                    data.Count = 0;
                }).OnChange(EState.Runing, () =>
                {

                });

                mgr.OnUpdate(EState.Runing, () =>
                {
                    data.Count++;
                    if (data.Count > 10)
                    {
                        mgr.Change(EState.Idle);
                    }
                });

                mgr.Change(EState.Idle);
                mgr.Change(EState.Runing);
                while (true)
                {
                    // Traced: after Change(Idle) then Change(Runing), the eleventh Update makes
                    // Count 11, Change(Idle) resets it to 0, and the loop exits.
                    mgr.Update();
                    if (mgr.State == EState.Idle)
                    {
                        break;
                    }
                }
            }
        }


    }
}
