/*
 * Exercises versioned binary records, a type-code factory and list-style selection. Item writes
 * its version before and after its payload. Reading checks the leading version against 20200101
 * and the trailing one against the leading one, so newer or misaligned data throws
 * IXRARIXException. Worker writes a code per concrete type and rebuilds instances from it. Picks
 * gathers the names that each selection change touches.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using IXRARIX.Core.Interfaces;
using IXRARIX.Core.Utility;
using IXRARIX.Data;
using IXRARIX.Data.Management;
using IXRARIX.Data.View;
using Xunit;

namespace ShapeBuilder.Tests
{
	public class UtilityTests
	{
		public abstract class Item : BaseData
		{
			protected Item() : base("item")
			{
			}

			public List<double> Values { get; } = new List<double>();

			public override string IsValid() => null;

			public override void Write(BinaryWriter stream)
			{
				// The leading version lets Read reject records newer than it supports.
				stream.Write(Version);
				base.Write(stream);
				ReadFile.WriteSeq(stream, Values);
				// Injects a stray double before the trailing version so the read-side trailing
				// check can be shown to fail.
				if (WriteExtra)
					stream.Write(0.5);
				stream.Write(Version);
			}

			public override void Read(BinaryReader stream, IReadReference project)
			{
				// Per the test, a leading version above 20200101 throws here.
				int version = stream.CheckVersion(nameof(Item), 20200101);
				base.Read(stream, project);
				ReadFile.ReadSeq(stream, Values);
				// Reading this trailing version off by even one field makes the check fail, which
				// catches payload misreads.
				stream.DoubleCheckVersion(version);
			}

			public int Version { get; set; } = 20200101;

			public bool WriteExtra { get; set; }
		}

		public class Plate : Item
		{
		}

		public class Bar : Item
		{
		}

		class Worker(Type[] types) : SerializeFactory.CodedArrayWorker<Item>(types)
		{
			/// <summary>
			/// Per the tests, this is true only when the array covers both Plate and Bar.
			/// </summary>
			public bool TypesComplete => DoubleCheckTypeArray();
		}

		class Picks : Selection<Picks.Change>
		{
			public class Change : IChange
			{
				public List<string> Items { get; } = new List<string>();
				public string ErrorMsg { get; set; }
				public bool HasError => ErrorMsg != null;
				public string Warning => null;
			}

			protected override Change BuildSelectionChange() => new Change();

			/// <summary>
			/// Records the name of each item whose selection the call changes, which is what the
			/// returned change exposes.
			/// </summary>
			protected override void Modify(Change change, BaseData item) => change.Items.Add(item.Name);
		}

		static MemoryStream Saved(Action<BinaryWriter> write)
		{
			var memory = new MemoryStream();
			// leaveOpen is true so disposing the writer leaves the stream open, and rewinding lets
			// the caller read from the start.
			using (var writer = new BinaryWriter(memory, System.Text.Encoding.UTF8, true))
				write(writer);
			memory.Position = 0;
			return memory;
		}

		[Fact]
		public void VersionedRecordsRoundTripAndRejectNewerOrMisreadData()
		{
			var plate = new Plate();
			plate.PrivateProjectRename("web");
			plate.PrivateProjectSetID(7);
			plate.Values.AddRange(new[] { 1.5, -2.0 });
			var worker = new Worker(new[] { typeof(Plate), typeof(Bar) });

			var reader = new BinaryReader(Saved(w => { worker.WriteKey(w, plate); plate.Write(w); }));
			var read = (Plate)worker.NewFromKey(reader, 0);
			read.Read(reader, null);
			Assert.Equal((7, "web"), (read.ID, read.Name));
			Assert.Equal(new[] { 1.5, -2.0 }, read.Values);

			plate.Version = 20300101;
			// Version 20300101 is newer than the 20200101 limit, so the read throws.
			Assert.Throws<IXRARIXException>(() => new Plate().Read(new BinaryReader(Saved(plate.Write)), null));
			Assert.Throws<IXRARIXException>(() => new Plate().Read(new BinaryReader(Saved(w => w.Write(3.25))), null));
			plate.Version = 20200101;
			plate.WriteExtra = true;
			Assert.Throws<IXRARIXException>(() => new Plate().Read(new BinaryReader(Saved(plate.Write)), null));

			// The record's version is 20100101, and the trailing int 99 marks where the next data
			// starts.
			var skipped = new BinaryReader(Saved(w => { w.Write(20100101); w.Write(42.0); w.Write("old"); w.Write(20100101); w.Write(99); }));
			// The record is skipped through its trailing version, so the next read returns 99.
			ReadFile.EatTheStream(skipped, ReadFile.CheckVersion(skipped, "Old", 20200101));
			Assert.Equal(99, skipped.ReadInt32());
		}

		[Fact]
		public void TypeCodesRoundTripAndMustCoverEveryConcreteType()
		{
			var worker = new Worker(new[] { typeof(Plate), typeof(Bar) });
			var reader = new BinaryReader(Saved(w => { worker.WriteKey(w, new Bar()); worker.WriteKey(w, new Plate()); w.Write(5); }));
			Assert.IsType<Bar>(worker.NewFromKey(reader, 0));
			Assert.IsType<Plate>(worker.NewFromKey(reader, 0));
			// The trailing 5 is not a written type code, so rebuilding from it throws.
			Assert.Throws<IXRARIXException>(() => worker.NewFromKey(reader, 0));
			Assert.True(worker.TypesComplete);
			Assert.False(new Worker(new[] { typeof(Plate) }).TypesComplete);
		}

		[Fact]
		public void SelectionPicksTogglesAndExtendsLikeAList()
		{
			var items = new[] { "a", "b", "c", "d" }.Select(n => { var p = new Plate(); p.PrivateProjectRename(n); return (BaseData)p; }).ToList();
			var picks = new Picks();
			string Selected() => string.Concat(items.Where(i => i.IsSelected).Select(i => i.Name));

			picks.ChangeSelection(items, items[1], false, false);
			Assert.Equal("b", Selected());
			// Extending from b to d selects c and d, and the change lists only those newly picked
			// items.
			Assert.Equal(new[] { "c", "d" }, picks.ChangeSelection(items, items[3], false, true).Items);
			Assert.Equal("bcd", Selected());
			// Toggling c, which is selected, deselects it.
			picks.ChangeSelection(items, items[2], true, false);
			Assert.Equal("bd", Selected());
			picks.InvertSelection(items);
			Assert.Equal("ac", Selected());
			// A null item clears the whole selection.
			picks.ChangeSelection(items, (BaseData)null, false, false);
			Assert.Equal("", Selected());
		}
	}
}
