/*
 * Checks parameter definitions, descriptors, lists and single values. Definitions format their
 * defaults and carry number ranges, and descriptors turn definitions into default lists.
 * ParametersList sets, masks, clones, copies, increments and steps through options, raising
 * ParameterValueChanged along the way. ParameterVar builds typed values from plain objects,
 * formats them, and compares them across a serializer round trip.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using QuaraRix.Shared.API.IO.Serialization;
using QuaraRix.Shared.Parameters;
using Xunit;

namespace QuaraRix.Shared.Tests
{
    public class ParameterTests
    {
        /// <summary>
        /// Entries go in through Set with its third argument true. In the tests below, such a Set
        /// raises no ParameterValueChanged event.
        /// </summary>
        private static ParametersList List(params (string key, ParameterVar value)[] entries)
        {
            var list = new ParametersList();
            foreach (var (key, value) in entries)
                list.Set(key, value, true);
            return list;
        }

        [Fact]
        public void DefinitionsFormatAndConvertTheirDefaults()
        {
            var f = ParameterDefinition.CreateFloat("f", 1.5f);
            // Float defaults format with two decimals ("1.50"), and without given bounds the range
            // is -9999 to 9999.
            Assert.Equal(("1.50", 1.5f, -9999f, 9999f), (f.ToString(), f.ToDefaultFloat(), (float)f.NumberMinValue, (float)f.NumberMaxValue));
            var i = ParameterDefinition.CreateInt("i", 3, 0, 10);
            // An Int with range 0 to 10 gets an increment of 1.
            Assert.Equal(("3", 3, 0, 10, 1), (i.ToString(), i.ToDefaultInt(), (int)i.NumberMinValue, (int)i.NumberMaxValue, (int)i.NumberIncrement));
            // Booleans show as ON or OFF, and a string with no default shows empty.
            Assert.Equal(("ON", true), (ParameterDefinition.CreateBoolean("b", true).ToString(), ParameterDefinition.CreateBoolean("b", true).ToDefaultBoolean()));
            Assert.Equal("OFF", ParameterDefinition.CreateBoolean("b", false).ToString());
            Assert.Equal("", ParameterDefinition.CreateString("s").ToString());
            // A OneOf default is the first option unless one is given, and null for an empty
            // option list.
            var oneOf = ParameterDefinition.CreateOneOf("o", new List<string> { "A", "B" });
            Assert.Equal(("A", ParameterType.OneOf), (oneOf.ToString(), oneOf.Type));
            Assert.Equal("B", ParameterDefinition.CreateOneOf("o", new List<string> { "A", "B" }, "B").DefaultValue);
            Assert.Null(ParameterDefinition.CreateOneOf("o", new List<string>()).DefaultValue);
        }

        [Fact]
        public void DescriptorsGenerateListsFromDefaults()
        {
            // The "bad" entry declares Int but has the decimal default 1.5. GenerateParametersList
            // gives it a null value, and GenerateOptionsList leaves it out.
            var descriptor = new ShowElementOptionsDescriptor
            {
                ["i"] = ParameterDefinition.CreateInt("i", 2),
                ["f"] = ParameterDefinition.CreateFloat("f", 0.25f),
                ["b"] = ParameterDefinition.CreateBoolean("b", true),
                ["s"] = ParameterDefinition.CreateString("s", "x"),
                ["bad"] = new ParameterDefinition { Type = ParameterType.Int, DefaultValue = 1.5m },
            };

            var parameters = descriptor.GenerateParametersList();
            // Entries keep the descriptor's order. List values format floats with three decimals
            // ("0.250"), unlike the two used by definitions.
            Assert.Equal("i=2, f=0.250, b=ON, s=x", string.Join(", ", parameters.Where(p => p.Value != null).Select(p => p.Key + "=" + p.Value)));
            Assert.Null(parameters["bad"]);

            var options = descriptor.GenerateOptionsList();
            Assert.Equal(new[] { "i", "f", "b", "s" }, options.Keys);
            Assert.Equal(ParameterType.Float, options["f"].ValueType);
        }

        [Fact]
        public void ListsSetCloneCompareAndMask()
        {
            var list = List(("a", ParameterVar.CreateInt(1)), ("b", ParameterVar.CreateBoolean(false)));
            var changed = new List<string>();
            list.ParameterValueChanged += (s, key) => changed.Add(key);
            list.SetMask("a");
            // Masking a key twice is the same as once.
            list.SetMask("a");

            // Setting b to its present value still raises the event, while adding c with the third
            // argument true raises none, so only "b" is recorded.
            list.Set("b", ParameterVar.CreateBoolean(false));
            list.Set("c", ParameterVar.CreateString("x"), true);
            Assert.Equal(new[] { "b" }, changed);
            Assert.Equal("a=1, b=OFF, c=x", list.ToString());

            // The clone equals the original and carries its masks, but changing the clone's mask
            // or values leaves the original alone.
            var clone = list.clone();
            Assert.Equal(list, clone);
            Assert.True(clone.IsMasked("a"));
            clone.SetMask("a", false);
            clone.Set("a", ParameterVar.CreateInt(2));
            Assert.NotEqual(list, clone);
            Assert.True(list.IsMasked("a"));
            Assert.Equal(1, list["a"].ToInt());
            // A list holding only a=1 is not equal, so equality covers the whole set of keys.
            Assert.NotEqual(list, List(("a", ParameterVar.CreateInt(1))));
        }

        [Fact]
        public void CopyFromUpdatesAddsOnlyWhenAskedAndMergesMasks()
        {
            var target = List(("a", ParameterVar.CreateInt(1)));
            target.SetMask("a");
            var source = List(("a", ParameterVar.CreateInt(5)), ("b", ParameterVar.CreateInt(6)));
            source.SetMask("b");
            var changed = new List<string>();
            target.ParameterValueChanged += (s, key) => changed.Add(key);

            // By default CopyFrom only updates keys the target has: a becomes 5 with one event,
            // and b is not added. Masks are merged, so the target now has b masked though it holds
            // no b.
            target.CopyFrom(source);
            Assert.Equal("a=5", target.ToString());
            Assert.Equal(new[] { "a" }, changed);
            Assert.True(target.IsMasked("a") && target.IsMasked("b"));

            // With the second argument true the missing b is added, and the call raises no further
            // event.
            target.CopyFrom(source, true, false);
            Assert.Equal(("a=5, b=6", 1), (target.ToString(), changed.Count));
            // b was copied, not shared: changing the source's value afterwards leaves the target
            // at 6.
            source["b"].Value = 7;
            Assert.Equal(6, target["b"].ToInt());
        }

        [Fact]
        public void ToStringWithADescriptorHidesInactiveKeys()
        {
            var list = List(("mode", ParameterVar.CreateString("simple")), ("detail", ParameterVar.CreateInt(3)), ("extra", ParameterVar.CreateInt(4)));
            var descriptor = new ParameterDescriptor
            {
                ["mode"] = ParameterDefinition.CreateString("mode"),
                ["detail"] = ParameterDefinition.CreateInt("detail", 0).SetActivateFunction(p => p["mode"].Value.Equals("full")),
            };

            Assert.Equal("mode=simple, extra=4", list.ToString(descriptor));
            list["mode"] = ParameterVar.CreateString("full");
            Assert.Equal("mode=full, detail=3, extra=4", list.ToString(descriptor));
            Assert.Equal("mode=full, detail=3, extra=4", list.ToString(null));
        }

        [Fact]
        public void IncrementDecrementAndNextOption()
        {
            var list = List(("n", ParameterVar.CreateInt(5)), ("s", ParameterVar.CreateString("x")), ("o", ParameterVar.CreateOneOf("C")));
            var changed = new List<string>();
            list.ParameterValueChanged += (s, key) => changed.Add(key);
            var options = new List<string> { "A", "B", "C" };

            // n goes 5 + 3 - 1 = 7. IncrementInt on a string leaves it unchanged but still raises
            // an event, while a missing key raises none, giving n, n, s.
            list.IncrementInt("n", 3);
            list.DecrementInt("n");
            list.IncrementInt("s");
            list.IncrementInt("missing");
            Assert.Equal("n=7, s=x, o=C", list.ToString());
            Assert.Equal(new[] { "n", "n", "s" }, changed);

            // NextOption moves to the next option and wraps, so "C", the last option, goes to "A"
            // and then to "B". A value missing from the given list stays as it is, and a string
            // key does not change.
            list.NextOption("o", options);
            Assert.Equal("A", list["o"].Value);
            list.NextOption("o", options);
            Assert.Equal("B", list["o"].Value);
            list.NextOption("o", new List<string> { "X" });
            Assert.Equal("B", list["o"].Value);
            list.NextOption("s", options);
            Assert.Equal("x", list["s"].Value);
            // Three of the four NextOption calls raise an event, taking the count from three to
            // six.
            Assert.Equal(6, changed.Count);
        }

        [Fact]
        public void CreateDynamicTakesSupportedTypesOnly()
        {
            // CreateDynamic turns a long that fits an int into an Int holding int 5, and a double
            // into a Float holding a float (0.1 becomes 0.1f). Null, decimal and a long beyond int
            // range give null.
            Assert.Equal(ParameterType.String, ParameterVar.CreateDynamic("a").ValueType);
            Assert.Equal(ParameterType.Boolean, ParameterVar.CreateDynamic(true).ValueType);
            var fromLong = ParameterVar.CreateDynamic(5L);
            Assert.Equal((ParameterType.Int, 5), (fromLong.ValueType, fromLong.Value));
            var fromDouble = ParameterVar.CreateDynamic(0.1);
            Assert.Equal((ParameterType.Float, 0.1f), (fromDouble.ValueType, fromDouble.Value));
            Assert.Equal(ParameterType.Float, ParameterVar.CreateDynamic(2f).ValueType);
            Assert.Null(ParameterVar.CreateDynamic(null));
            Assert.Null(ParameterVar.CreateDynamic(1.5m));
            Assert.Null(ParameterVar.CreateDynamic(long.MaxValue));
        }

        [Fact]
        public void VarsFormatPerType()
        {
            // Booleans show ON or OFF, ints plainly, floats with three decimals, and OneOf values
            // as the option text.
            Assert.Equal("ON", ParameterVar.CreateBoolean(true).ToString());
            Assert.Equal("-4", ParameterVar.CreateInt(-4).ToString());
            Assert.Equal("0.500", ParameterVar.CreateFloat(0.5f).ToString());
            Assert.Equal("A", ParameterVar.CreateOneOf("A").ToString());
        }

        [Fact]
        public void VarsAreEqualAfterAJsonRoundTrip()
        {
            var list = List(("i", ParameterVar.CreateInt(7)), ("f", ParameterVar.CreateFloat(0.1f)), ("b", ParameterVar.CreateBoolean(true)),
                ("s", ParameterVar.CreateString("x")), ("o", ParameterVar.CreateOneOf("A")));
            var serializer = ExtensibilityPoint.CreateSerializer();

            // After the round trip an Int holds a long and a Float holds a double, yet the lists
            // are still equal, so Equals compares across these numeric kinds. Int 7 and Float 7
            // still differ by type, and 0.1 and 0.2 differ by value.
            var back = serializer.Deserialize<ParametersList>(serializer.Serialize(list));

            Assert.IsType<long>(back["i"].Value);
            Assert.IsType<double>(back["f"].Value);
            Assert.True(back["f"].Equals(list["f"]));
            Assert.Equal(list, back);
            Assert.False(ParameterVar.CreateInt(7).Equals(ParameterVar.CreateFloat(7f)));
            Assert.False(ParameterVar.CreateFloat(0.1f).Equals(ParameterVar.CreateFloat(0.2f)));

            // A var read with only a Value has type Invalid. It compares equal to OneOf "A" both
            // ways but not to String "A".
            var invalid = JsonConvert.DeserializeObject<ParameterVar>("{\"Value\":\"A\"}");
            Assert.Equal(ParameterType.Invalid, invalid.ValueType);
            Assert.True(invalid.Equals(ParameterVar.CreateOneOf("A")) && ParameterVar.CreateOneOf("A").Equals(invalid));
            Assert.False(invalid.Equals(ParameterVar.CreateString("A")));
        }
    }
}
