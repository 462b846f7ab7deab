using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using HuntercoinME.Behaviour.SDK;
using HuntercoinME.Behaviour.SDK.Model;
using HuntercoinME.GalteRen.Collector;
using Xunit;

namespace Tests.Sdk
{
    public class ModelTests
    {
        [Fact]
        public void Coordinate_text_round_trips_and_distance_counts_diagonal_steps()
        {
            // Coordinate.Null must survive the text round trip as well as an ordinary point.
            foreach (var coordinate in new[] { new Coordinate(3, -4), Coordinate.Null })
                Assert.Equal(coordinate, (Coordinate)coordinate.ToString());
            Assert.Equal("12;7", new Coordinate(12, 7).ToString());
            // Empty text reads back as Coordinate.Null, not as the origin.
            Assert.Equal(Coordinate.Null, (Coordinate)"");
            Assert.NotEqual(new Coordinate(0, 0), Coordinate.Null);

            // Distance is the larger axis gap, since a diagonal step covers both axes: max(3, 5) =
            // 5.
            Assert.Equal(5, new Coordinate(0, 0).Distance(new Coordinate(3, -5)));
            var from = new Coordinate(4, 4);
            // From (4,4) toward (9,6) the first step is diagonal, giving (5,5), though x still has
            // further to go.
            Assert.Equal(Direction.UpRight, from.GetDirection(new Coordinate(9, 6)));
            // TopRight and UpRight name the same direction.
            Assert.Equal(Direction.TopRight, Direction.UpRight);
            Assert.Equal(new Coordinate(5, 5), from.Move(from.GetDirection(new Coordinate(9, 6))));
            Assert.Equal(Direction.None, from.GetDirection(from));
        }

        [Fact]
        public void Nearest_bank_must_last_the_walk_and_the_recycle_margin()
        {
            var service = new TestGameService();
            var near = new Bank(3, 0, 4);
            var far = new Bank(6, 0, 20);
            var banks = new List<Bank> { far, near, new Bank(29, 0, 100) };
            var start = new Coordinate(0, 0);

            // Without the recycle flag, plain nearness wins.
            Assert.Same(near, banks.Nearest(service, start, false));
            // With the flag, the bank at distance 3 is passed over for the one at distance 6.
            Assert.Same(far, banks.Nearest(service, start, true));
            // When neither of the first two banks qualifies, Bank.Null comes back rather than any
            // fallback.
            Assert.Same(Bank.Null, banks.Take(2).Nearest(service, start, true, 8));
        }

        [Fact]
        public void Parameter_values_convert_to_text_and_back()
        {
            var service = new TestGameService();
            var messages = new StringCollection();
            messages.AddRange(new[] { "hello $enemy$", "bye" });
            var values = new object[] { true, false, new Coordinate(7, 9), Collector.WhenCoinsEndAction.GoToBank, (short)12, 2.5f, new TargetHunter("beta.1") };

            // Each value goes to text and back through its own runtime type, including short and
            // float.
            foreach (var value in values)
                Assert.Equal(value, BehaviourParameterAttribute.ConvertTo(service, value.GetType(), BehaviourParameterAttribute.ConvertFrom(value)));
            Assert.Equal("on", BehaviourParameterAttribute.ConvertFrom(true));
            // A message list keeps its order and the $enemy$ token through the round trip.
            Assert.Equal(messages.Cast<string>(), ((StringCollection)BehaviourParameterAttribute.ConvertTo(service, typeof(StringCollection), BehaviourParameterAttribute.ConvertFrom(messages))).Cast<string>());
            Assert.Equal(TargetHunter.Null, BehaviourParameterAttribute.ConvertTo<TargetHunter>(service, ""));

            // An unknown enum name yields 0 and logs exactly one error instead of throwing.
            Assert.Equal(0, BehaviourParameterAttribute.ConvertTo(service, typeof(Collector.WhenCoinsEndAction), "Sideways"));
            Assert.Single(service.Errors);
        }
    }
}
