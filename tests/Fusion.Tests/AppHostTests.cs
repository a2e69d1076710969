/*
 * Tests the Fusion host helpers. Published methods are matched to delegate types by comparing
 * signature text. The testing host routes invocations to its Invoke and InvokeWithResult delegates
 * and keeps settings and session values. Objects are published through a named remote server. The
 * file also covers both command classes, the buffered trace listener and performance metrics, plus
 * a set of parsing, dictionary, sequence, string and floating-point extension methods. Each test
 * builds its own objects, and the remote tests use a fresh random server name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Xunit;

namespace Fusion.Tests
{
	// Delegate types name the published methods they call, as a feature's callers write them.
	public delegate string Sample_Describe(int count, string name);
	/// <summary>
	/// Has the same types as Sample_Describe but another parameter name, so its signature text
	/// differs.
	/// </summary>
	public delegate string Sample_DescribeOtherName(int count, string label);
	public delegate void Sample_Notify(string message);
	public delegate Task Sample_NotifyAsync(string message);
	public delegate Task<int> Sample_CountAsync(string text);

	public class SampleFeature
	{
		[PublishedMethod(InvokeIn.Background, Documentation = "Describes")]
		public string Sample_Describe(int count, string name) => name + count;
	}

	public class Echo : RemoteObject
	{
		public string Say(string text) => "echo " + text;
	}

	public class AppHostTests
	{
		/// <summary>
		/// With both flags true, the text leaves out the 'public' modifier. This is the form used
		/// to compare a method with a delegate type.
		/// </summary>
		static string Signature(string methodName) => typeof(SampleFeature).GetMethod(methodName).GetSignature(true, true);

		[Fact]
		public void PublishedMethodMatchesTheDelegateOfItsNameAndSignature()
		{
			Assert.Equal("string Sample_Describe(int count, string name)", Signature("Sample_Describe"));
			// A delegate type's signature uses the delegate's own name. A delegate therefore
			// matches a method only when the name, return type, parameter types and parameter
			// names all agree.
			Assert.Equal(Signature("Sample_Describe"), typeof(Sample_Describe).GetSignature(true, true));
			Assert.Equal(InvokeIn.Background, typeof(SampleFeature).GetMethod("Sample_Describe").GetCustomAttribute<PublishedMethodAttribute>().InvokeIn);
		}

		[Fact]
		public void SignatureFollowsTheFlagsOfEachCall()
		{
			Assert.Equal("string Sample_Describe(int count, string name)", Signature("Sample_Describe"));
			Assert.Equal("public string Sample_Describe(int count, string name)", typeof(SampleFeature).GetMethod("Sample_Describe").GetSignature());
			Assert.Equal("string Sample_Describe(int count, string name)", typeof(Sample_Describe).GetSignature(true, true));
			Assert.Equal("public string Sample_Describe(int count, string name)", typeof(Sample_Describe).GetSignature());
		}

		/// <summary>
		/// Each case fails on a different point: a parameter name, the name itself (Func has none
		/// of its own), or the return type and parameters.
		/// </summary>
		[Theory]
		[InlineData(typeof(Sample_DescribeOtherName))]
		[InlineData(typeof(Func<int, string, string>))]
		[InlineData(typeof(Sample_Notify))]
		public void DelegateOfAnotherNameOrSignatureMatchesNoPublishedMethod(Type delegateType)
		{
			Assert.NotEqual(Signature("Sample_Describe"), delegateType.GetSignature(true, true));
		}

		[Fact]
		public void TestingHostHandsPublishedMethodCallsToItsDelegates()
		{
			var host = new Testing.Host();
			IHost feature = host;
			var calls = new List<string>();
			// Invoke receives the calls whose delegate returns void or a plain Task, and
			// InvokeWithResult receives the ones with a result. Here it appends the argument count
			// to the name, so Sample_Describe with two arguments gives 'Sample_Describe2'. For
			// Sample_CountAsync it returns the text's length, 5 for 'fives'.
			host.Invoke = (type, arguments) => calls.Add(type.Name + ":" + string.Join(",", arguments));
			host.InvokeWithResult = (type, arguments) => type == typeof(Sample_CountAsync) ? (object)((string)arguments[0]).Length : type.Name + arguments.Length;

			// A call through a void delegate comes back as an already completed task.
			Assert.True(feature.Invoke((Sample_Notify method) => method("hello")).IsCompleted);
			feature.Invoke((Sample_NotifyAsync method) => method("async")).Wait();
			Assert.Equal("Sample_Describe2", feature.Invoke((Sample_Describe method) => method(3, "x")).Result);
			Assert.Equal(5, feature.Invoke((Sample_CountAsync method) => method("fives")).Result);
			Assert.Equal(new[] { "Sample_Notify:hello", "Sample_NotifyAsync:async" }, calls);
		}

		[Fact]
		public void TestingHostWithoutDelegatesCallsNothing()
		{
			IHost host = new Testing.Host();
			var called = false;

			// With neither delegate set, the lambda passed in is never run. The call completes,
			// and a call that returns a result yields null.
			Assert.True(host.Invoke((Sample_Notify method) => { called = true; }).IsCompleted);
			Assert.Null(host.Invoke((Sample_Describe method) => { called = true; return method(1, "a"); }).Result);
			Assert.False(called);
			// InvokeDomainLogic runs the function and hands back its result.
			Assert.Equal(7, host.InvokeDomainLogic(() => 7).Result);
		}

		[Fact]
		public void TestingHostStoresReadBackWhatIsWritten()
		{
			IHost host = new Testing.Host();

			host.Settings["Theme"] = "Cloud";
			host.Session["Document"] = "a.txt";
			Assert.Equal("Cloud", host.Settings["Theme"]);
			// A missing key reads as null, and storing null removes the key, which leaves Keys
			// empty.
			Assert.Null(host.Settings["Missing"]);
			host.Session["Document"] = null;
			Assert.Empty(host.Session.Keys);
		}

		[Fact]
		public void TestingHostTypedSettingsAreTheValuesOfTheirKeys()
		{
			IHost host = new Testing.Host();

			host.Settings["Theme"] = "Cloud";
			// Typed properties live under keys of their own name and are held as strings, so true
			// reads back as 'True'.
			host.Settings.EnableWindowGhosting = true;
			Assert.Equal("Cloud", host.Settings.Theme);
			Assert.Equal("True", host.Settings["EnableWindowGhosting"]);
		}

		[Fact]
		public void RemoteClientCallsTheObjectItsServerPublishes()
		{
			// A fresh name on each run keeps this server apart from any other test's server.
			var name = "FusionTests" + Guid.NewGuid().ToString("N");

			using (var server = new RemoteObject.Server(name, 10))
			using (var client = new RemoteObject.Client(name))
			{
				var echo = new Echo();
				server.Publish(echo);

				// Connect returns a proxy, not the published instance, and Say runs on the
				// server's object.
				var proxy = client.Connect<Echo>();
				Assert.NotSame(echo, proxy);
				Assert.Equal("echo hi", proxy.Say("hi"));
			}
		}

		[Fact]
		public void RemoteClientWithNoServerConnectsToNothing()
		{
			using (var client = new RemoteObject.Client("FusionTests" + Guid.NewGuid().ToString("N")))
			{
				// With no server under that name, Connect returns null instead of throwing.
				Assert.Null(client.Connect<Echo>());
			}
		}

		[Fact]
		public void CommandRunsItsActionWhenItsCheckAllows()
		{
			var runs = new List<object>();
			var allowed = true;
			// The second lambda is the check, read again on each CanExecute, so changing allowed
			// takes effect at once. Execute does not raise CanExecuteChanged and only
			// ChangeCanExecute does, which gives the count of 1.
			var command = new Command(parameter => runs.Add(parameter), parameter => allowed);
			var changed = 0;
			command.CanExecuteChanged += (s, e) => changed++;

			command.Execute("a");
			Assert.True(command.CanExecute(null));
			allowed = false;
			command.ChangeCanExecute();
			Assert.False(command.CanExecute(null));
			Assert.Equal(1, changed);
			Assert.Equal(new object[] { "a" }, runs);
			// A command built with no action cannot run.
			Assert.False(new Command((Action)null).CanExecute(null));
		}

		[Fact]
		public void TypedCommandTakesOnlyParametersOfItsType()
		{
			var runs = new List<int>();
			// The string '4' and null are not ints, so those Execute calls run nothing. Yet a
			// command with no check still answers true to CanExecute("4"). A command with a check
			// refuses null.
			var any = new Command<int>(runs.Add);
			var positive = new Command<int>(runs.Add, value => value > 0);

			any.Execute(4);
			any.Execute("4");
			any.Execute(null);
			Assert.True(any.CanExecute("4"));
			Assert.True(positive.CanExecute(1));
			Assert.False(positive.CanExecute(-1));
			Assert.False(positive.CanExecute(null));
			Assert.Equal(new[] { 4 }, runs);
		}

		[Fact]
		public void BufferedTraceListenerKeepsTheLatestEntriesUntilTaken()
		{
			// With BufferSize 2 only the two newest entries are kept, and 'third' pushes out the
			// earliest. Take(5) returns just the 2 it holds and removes them, so a second Take is
			// empty.
			var listener = new BufferedTraceListener { BufferSize = 2 };
			listener.Write("first ");
			listener.WriteLine("entry");
			listener.WriteLine("second");
			listener.WriteLine("third");

			var taken = listener.Take(5);
			Assert.Equal(new[] { "second" + Environment.NewLine, "third" + Environment.NewLine }, taken.ToArray());
			Assert.Empty(listener.Take(5));
		}

		[Fact]
		public void PerformanceMetricAveragesItsSamples()
		{
			// Average is Total divided by Samples: 1700 ms / 2 = 850 ms. With no samples it is
			// zero.
			var metric = new PerformanceMetric
			{
				Operation = "CreateView",
				Target = "App.MainWindow",
				Samples = 2,
				Total = TimeSpan.FromMilliseconds(1700),
				Minimum = TimeSpan.FromMilliseconds(200),
				Maximum = TimeSpan.FromMilliseconds(1500),
			};

			Assert.Equal(TimeSpan.FromMilliseconds(850), metric.Average);
			Assert.Equal("2 samples, total 1700.00 ms, minimum 200.00 ms, maximum 1500.00 ms, average 850.00 ms", metric.ToString());
			Assert.Equal(TimeSpan.Zero, new PerformanceMetric().Average);
		}

		[Fact]
		public void ParsingSettingsFallsBackToTheDefault()
		{
			// 'yes' is not read as a boolean, so the default is returned. A null string with no
			// default gives null. The enum parse matches lowercase 'brackets' only when the
			// ignore-case flag is true. '1.5' is not an Int32, so the result is null.
			Assert.True("True".ParseAsBoolean(false));
			Assert.False("yes".ParseAsBoolean(false));
			Assert.Null(((string)null).ParseAsBoolean());
			Assert.Equal(LocalizationMode.Brackets, "brackets".ParseAsEnum(LocalizationMode.Normal, true));
			Assert.Equal(LocalizationMode.Normal, "brackets".ParseAsEnum(LocalizationMode.Normal));
			Assert.Equal(12, "12".ParseAsInt32(0));
			Assert.Null("1.5".ParseAsInt32());
		}

		[Fact]
		public void DictionaryHelpersAddOnlyWhatIsMissing()
		{
			var dictionary = new Dictionary<string, int> { { "a", 1 } };

			// GetOrAdd calls the factory only for a missing key. TryAdd refuses a key that exists
			// and a null key. GetValueOrDefault returns the type's default, or the given default,
			// for a missing or null key.
			Assert.Equal(1, dictionary.GetOrAdd("a", key => 9));
			Assert.Equal(2, dictionary.GetOrAdd("b", key => 2));
			Assert.False(dictionary.TryAdd("a", 5));
			Assert.False(dictionary.TryAdd(null, 5));
			Assert.Equal(0, dictionary.GetValueOrDefault("z"));
			Assert.Equal(7, dictionary.GetValueOrDefault(null, 7));
			// TryUpdate passes the current value to the function and stores the result: 1 + 10 =
			// 11.
			Assert.True(dictionary.TryUpdate("a", (key, value) => value + 10));
			Assert.Equal(11, dictionary["a"]);
		}

		[Fact]
		public void SequenceAndListHelpers()
		{
			var words = new[] { "bb", "a", "ccc", "dd" };
			// MaxBy and MinBy return the element, not its key, and throw on an empty sequence.
			Assert.Equal("ccc", words.MaxBy(i => i.Length));
			Assert.Equal("a", words.MinBy(i => i, StringComparer.Ordinal));
			Assert.Throws<InvalidOperationException>(() => new string[0].MaxBy(i => i.Length));

			var list = new List<int> { 1, 3 };
			// InsertAfter and InsertBefore place the first argument next to the second, and return
			// false when the second is absent. Here 2 goes after 1, 0 goes before 1, and 9 after 8
			// fails.
			Assert.True(list.InsertAfter(2, 1));
			Assert.True(list.InsertBefore(0, 1));
			Assert.False(list.InsertAfter(9, 8));
			Assert.Equal(new[] { 0, 1, 2, 3 }, list);

			// A stack built from 1, 2, 3, 4 enumerates from the top: 4, 3, 2, 1. Keep(3) leaves
			// the three topmost items, then Discard(2) removes two more from the top, leaving 2.
			var stack = new Stack<int>(new[] { 1, 2, 3, 4 });
			stack.Keep(3);
			Assert.Equal(new[] { 4, 3, 2 }, stack);
			stack.Discard(2);
			Assert.Equal(new[] { 2 }, stack);

			var pairs = new List<string>();
			// ForEach spreads each tuple's two items into the lambda's two parameters.
			new[] { Tuple.Create(1, "one") }.ForEach((number, name) => pairs.Add(name + number));
			Assert.Equal(new[] { "one1" }, pairs);
		}

		[Fact]
		public void ReadOnlySetShowsTheSetAndRejectsChanges()
		{
			var set = new HashSet<int> { 1 };
			// AsReadOnly wraps the set instead of copying it, so the later Add shows through the
			// wrapper. Changes made through the wrapper throw and leave the set at 2 items.
			ISet<int> readOnly = set.AsReadOnly();
			set.Add(2);

			Assert.True(readOnly.IsReadOnly);
			Assert.True(readOnly.SetEquals(new[] { 2, 1 }));
			Assert.Throws<NotSupportedException>(() => readOnly.Add(3));
			Assert.Throws<NotSupportedException>(() => readOnly.UnionWith(new[] { 3 }));
			Assert.Equal(2, set.Count);
		}

		[Fact]
		public void StringHelpers()
		{
			// The hash is written as lowercase hex. FormatInvariant keeps the decimal point in
			// 1.5. TrimEnd(n) and TrimStart(n) remove n characters from that end, return an empty
			// string when n exceeds the length, and throw for a negative count.
			Assert.Equal("900150983cd24fb0d6963f7d28e17f72", "abc".GetMD5Hash());
			Assert.Equal("1.5 of 2", "{0} of {1}".FormatInvariant(1.5, 2));
			Assert.Equal("Fus", "Fusion".TrimEnd(3));
			Assert.Equal("", "Fusion".TrimEnd(10));
			Assert.Equal("ion", "Fusion".TrimStart(3));
			Assert.Throws<ArgumentOutOfRangeException>(() => "Fusion".TrimStart(-1));
		}

		[Fact]
		public void NearComparesInUnitsInTheLastPlace()
		{
			// 0.1 + 0.2 lands one unit in the last place above 0.3 and still counts as near. As a
			// double, 1.0000001 lies a very large number of units from 1.0, so it is not near.
			// -0.0 and 0.0 count as near.
			var value = 0.1 + 0.2;
			Assert.True(value.Near(0.3));
			Assert.False(1.0.Near(1.0000001));
			Assert.True((-0.0).Near(0.0));
			Assert.True(0.3f.Near(0.1f + 0.2f));
		}
	}
}
