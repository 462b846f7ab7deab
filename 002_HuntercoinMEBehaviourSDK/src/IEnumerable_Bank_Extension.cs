/*
 * Filters banks by reachability and picks the nearest one. Reachable asks the service for the path
 * from the reference to each bank and uses its length, plus 3 when recycling. It keeps only banks
 * whose Life covers that length and whose length fits within blockTime, and orders them by length.
 * Nearest takes the first or Bank.Null.
 */
using System.Collections.Generic;
using System.Linq;
using HuntercoinME.Behaviour.SDK.Model;

namespace HuntercoinME.Behaviour.SDK
{
    public static class IEnumerable_Bank_Extension
    {
        public static IEnumerable<Bank> Reachable(this IEnumerable<Bank> source, IGameBehaviourService gameService, Coordinate referencePosition, bool toRecycle, int blockTime = int.MaxValue)
        {
            // The query is deferred, so ComputePath runs once per bank on every enumeration.
            // Example: a path of length 5 with toRecycle gives 8. A bank with Life 7 is dropped.
            // With blockTime 10 the limit becomes 10 - 3 = 7, so 8 is dropped as well.
            return
                from bank in source
                let candidate = new
                {
                    bank = bank,
                    pathLength = gameService.ComputePath(new List<Coordinate> { referencePosition, bank.Coordinate }).Length + (toRecycle ? 3 : 0)
                }
                where candidate.bank.Life >= candidate.pathLength
                where !(candidate.pathLength > blockTime - (toRecycle ? 3 : 0))
                orderby candidate.pathLength
                select candidate.bank;
        }

        public static Bank Nearest(this IEnumerable<Bank> source, IGameBehaviourService gameService, Coordinate referencePosition, bool toRecycle, int blockTime = int.MaxValue)
        {
            // DefaultIfEmpty makes First return Bank.Null instead of throwing when no bank passes
            // the filters.
            return source.Reachable(gameService, referencePosition, toRecycle, blockTime)
                .DefaultIfEmpty(HuntercoinME.Behaviour.SDK.Model.Bank.Null)
                .First();
        }
    }
}
