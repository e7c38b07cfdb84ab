/*
 * Round-trip checks for JSONCodec, logged through Unity's Debug and asserted by Check. DoTest runs
 * two scenarios in order: a loose dictionary of mixed values, then an instance of the nested Test
 * class. Each scenario encodes to JSON, decodes, re-encodes, and requires the two JSON strings to
 * match exactly. The instance scenario also decodes straight into Test and compares that encoding
 * as well. The nested types only supply shapes to encode: inheritance, every access level,
 * statics, properties and generic collections.
 */
using System;
using System.Collections.Generic;
using Zenmetor.ContractKiller3.Game.Server;
using Debug = UnityEngine.Debug;
using Object = UnityEngine.Object;

namespace Zenmetor.JSON
{
    /// <summary>
    /// This is a general tester class.
    /// </summary>
    public static class Tester
    {
        /// <summary>
        /// Each nested type implements this explicitly, so Foo never appears as a public member of
        /// any of them.
        /// </summary>
        private interface IFoo
        {
            void Foo();
        }

        private enum Slot
        {
            Slot1,
            Slot2,
            Slot3
        }

        /// <summary>
        /// Value type that the tests place in arrays, lists, dictionaries and a KeyValuePair, so
        /// each of those copies the struct rather than sharing it.
        /// </summary>
        private struct Container : IFoo
        {
            public string publicString;

            void IFoo.Foo()
            {
            }
        }

        /// <summary>
        /// Holds one instance field at each access level plus a static field, giving Test inherited
        /// members of every kind.
        /// </summary>
        private class Base : IFoo
        {
            public static string staticStringBase;

            public int publicIntBase;
            protected int protectedIntBase;
            private int privateIntBase;

            void IFoo.Foo()
            {
            }
        }

        /// <summary>
        /// The type encoded in DoTestThroughInstances and named in the typed Decode, so its members
        /// decide what json0 and json2 contain.
        /// </summary>
        private class Test : Base, IFoo
        {
            public static string staticStringTest;

            public int publicIntTest;
            protected int protectedIntTest;
            private int privateIntTest;

            public string stringField;
            /// <summary>
            /// Unlike stringField, these three members have a getter and setter, only a setter, or
            /// only a getter that always returns the same constant.
            /// </summary>
            public string stringProperty { get; set; }
            public string stringSetter { set { } }
            public string stringGetter { get { return "Hardcoded"; } }
            public float publicReal;

            public DateTime dateTime;
            public Container container;
            public object[] arrayOfObjects;
            public int[] arrayOfNumbers;
            public Container[] arrayOfContainers;
            public List<object> listOfObjects;
            public List<int> listOfNumbers;
            public List<Container> listOfContainers;
            /// <summary>
            /// SortedDictionary keeps keys in enum order, so Slot1 always precedes Slot3; Slot2 is
            /// never added.
            /// </summary>
            public SortedDictionary<Slot, string> slots;
            public Dictionary<string, object> dictOfObjects;
            public Dictionary<string, int> dictOfNumbers;
            public Dictionary<string, Container> dictOfContainers;

            public KeyValuePair<string, int> kvp;

            void IFoo.Foo()
            {
            }
        }

        private class Derived : Test, IFoo
        {
            public static string staticStringDerived;

            public int publicIntDerived;
            protected int protectedIntDerived;
            private int privateIntDerived;

            void IFoo.Foo()
            {
            }
        }

        /// <summary>
        /// If the data check fails, Check throws and DoTestThroughInstances never runs.
        /// </summary>
        public static void DoTest()
        {
            DoTestThroughData();
            DoTestThroughInstances();
        }

        public static void DoTestThroughData()
        {
            var obj = new Dictionary<string, object>();
            obj.Add("nullable", null);
            obj.Add("string", "Hello");
            obj.Add("number", 123);
            // The cast stores a float, so the float's text form must survive decode and re-encode
            // unchanged.
            obj.Add("realNumber", (float)1.2);
            // DateTime.Now differs between runs, but json0 and json1 come from the same run, so
            // the check still holds.
            obj.Add("dateTime", DateTime.Now);
            
            var innerDict = new Dictionary<string, bool>();
            innerDict.Add("Sun", false);
            innerDict.Add("Moon", true);
            obj.Add("innerDict", innerDict);

            var container = new Container();
            container.publicString = "containerString";
            // The same struct goes in once as object and once as Container, so the encoding is
            // exercised with both the declared and the runtime value type.
            obj.Add("KVP", new KeyValuePair<string, object>("Key", container));
            obj.Add("KVP2", new KeyValuePair<string, Container>("Key", container));

            obj.Add("arrayOfObjects", new object[] { null, 123, 1.2f, "array", container });
            obj.Add("arrayOfBools", new[] { true, false, true });

            var list = new List<object>();
            list.Add(null);
            list.Add(123);
            list.Add(1.2f);
            list.Add("list");
            list.Add(container);
            obj.Add("listOfObjects", list);

            var listOfBools = new List<bool>();
            listOfBools.Add(true);
            listOfBools.Add(false);
            listOfBools.Add(true);
            obj.Add("listOfBools", listOfBools);

            // FIRST: data -> JSON -> data;            
            string json0 = JSONCodec.Encode(obj, useBest: false);
            Debug.Log(json0);

            var data = JSONCodec.Decode(json0, "Zenmetor.ContractKiller3.Game.Server.");
            string json1 = JSONCodec.Encode(data, useBest: false);
            Debug.Log(json1);

            // string.Equals(string) is ordinal, so key order, spacing and number text must all
            // come out identical after the round trip.
            Check(json0.Equals(json1));
        }

        public static void DoTestThroughInstances()
        {
            Base.staticStringBase = "Base-Base";
            Base.staticStringBase = "Test-Base";
            Test.staticStringTest = "Test-Test";
            Base.staticStringBase = "Derived-Base";
            Test.staticStringTest = "Derived-Test";
            Derived.staticStringDerived = "Derived-Derived";

            var test = new Test();
            var container1 = new Container() { publicString = "c1" };

            test.arrayOfContainers = new[] { container1, new Container() };
            test.arrayOfNumbers = new[] { 1, 2, 3, 4, 5 };
            // The float here is 4.2f, unlike the 1.2 used elsewhere, so this array is not
            // identical to listOfObjects.
            test.arrayOfObjects = new object[] { null, 123, 4.2f, "array", container1 };
            
            test.container = new Container();
            test.container.publicString = "containerString"; 
            
            test.dateTime = DateTime.Now;
            
            test.dictOfContainers = new Dictionary<string, Container>();
            test.dictOfContainers.Add("container1", container1);
            // test.container is a struct, so Add stores a copy holding "containerString".
            test.dictOfContainers.Add("containerStr", test.container);
            // A default Container has a null publicString, so null string fields are round-tripped
            // inside a dictionary value.
            test.dictOfContainers.Add("containerNew", new Container());
            
            test.dictOfNumbers = new Dictionary<string, int>();
            test.dictOfNumbers.Add("number1", 10);
            test.dictOfNumbers.Add("number2", 20);
            // Values may repeat; only keys must be unique, and Add would throw on a duplicate key.
            test.dictOfNumbers.Add("number3", 10);
            
            test.dictOfObjects = new Dictionary<string, object>();
            test.dictOfObjects.Add("nullable", null);
            test.dictOfObjects.Add("number", 123);
            test.dictOfObjects.Add("realNumber", (float)1.2);
            test.dictOfObjects.Add("string", "dictionary");
            test.dictOfObjects.Add("container1", container1);
            // This stores the same array object that test.arrayOfObjects refers to, so one array
            // appears twice in the encoded data.
            test.dictOfObjects.Add("arrayOfObj-s", test.arrayOfObjects);

            test.kvp = new KeyValuePair<string, int>("kvpKey", 432);

            test.listOfContainers = new List<Container>();
            test.listOfContainers.Add(container1);
            test.listOfContainers.Add(test.container);
            
            test.listOfNumbers = new List<int>();
            test.listOfNumbers.Add(10);
            test.listOfNumbers.Add(20);
            test.listOfNumbers.Add(10);
            
            test.listOfObjects = new List<object>();
            test.listOfObjects.Add(null);
            test.listOfObjects.Add(123);
            test.listOfObjects.Add(1.2f);
            test.listOfObjects.Add("list");
            test.listOfObjects.Add(container1);

            test.publicIntBase = 10;
            test.publicIntTest = 20;
            test.publicReal = 3.3f;

            test.stringField = "string is a field";
            test.stringProperty = "string is a property";

            test.slots = new SortedDictionary<Slot, string>();
            test.slots.Add(Slot.Slot1, "one");
            test.slots.Add(Slot.Slot3, "three");

            // FIRST: data -> JSON -> data;            
            string json0 = JSONCodec.Encode(test, useBest: false);
            Debug.Log(json0);

            var data = JSONCodec.Decode(json0, "Zenmetor.ContractKiller3.Game.Server.");
            string json1 = JSONCodec.Encode(data, useBest: false);
            Debug.Log(json1);

            Check(json0.Equals(json1));

            // Unlike the untyped Decode above, this fills a Test instance, so json2 matches json0
            // only if every encoded member of Test comes back with the same value.
            var test2 = JSONCodec.Decode<Test>(json0, "Zenmetor.ContractKiller3.Game.Server.");
            string json2 = JSONCodec.Encode(test2, useBest: false);
            Debug.Log(json2);            

            Check(json0.Equals(json2));
        }

        /// <summary>
        /// Throwing a UnityException stops the current test method at the first failed comparison.
        /// </summary>
        private static void Check(bool condition)
        {
            if (!condition)
                throw new UnityEngine.UnityException();
        }
    }
}
