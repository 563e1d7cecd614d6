/*
 * Tests for Crosslight's form builder, value converter, grouped-list index paths, customer-data
 * XML adapter and mobile model classes. The small types at the top are fixtures. PersonMetadata
 * lends Member the fields its form is built from, through the FormMetadataType attribute. Letters
 * is a group that serves as its own item list. Order, Account and Address give a three-step
 * property path. Each test builds its own inputs and depends on no other test.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Intersoft.Crosslight;
using Intersoft.Crosslight.Forms;
using Intersoft.Crosslight.Mobile;
using Intersoft.Crosslight.Utilities;
using Intersoft.Crosslight.ViewModels;
using Xunit;

namespace Intersoft.Crosslight.Tests
{
    /// <summary>
    /// Field order and field types decide what the first test expects: captions, editors and
    /// alignments all follow this order.
    /// </summary>
    public class PersonMetadata
    {
        public string Name;
        public int Age;
        public bool Active;
        public DateTime Born;
    }

    [FormMetadataType(typeof(PersonMetadata))]
    public class Member : Person { }

    public class MemberEditorViewModel : EditorViewModelBase<Member> { }

    /// <summary>
    /// Because the group is also its own item list, UpdateIndexPath can walk rows without a
    /// separate collection.
    /// </summary>
    public class Letters : List<string>, IGroupItem
    {
        public string Title { get; set; }
        IList IGroupItem.Items { get { return this; } }
    }

    public class Address { public string City { get; set; } }
    public class Account { public Address Address { get; set; } }
    public class Order { public Account Customer { get; set; } }

    public class FormAndUtilityTests
    {
        [Fact]
        public void FormIsBuiltFromTheMetadataClass()
        {
            var metadata = FormDefinition.GetMetadataType(new MemberEditorViewModel());
            Assert.Equal(typeof(PersonMetadata), metadata);

            var form = FormDefinition.CreateFrom(metadata);
            var properties = form.GetProperties();

            Assert.Single(form.Sections);
            Assert.Equal(new[] { "Name", "Age", "Active", "Born" }, properties.Select(o => o.Caption));
            // The editor follows each field's type: string gives a text field, int a numeric
            // field, bool a checkbox and DateTime a date editor. Only the last two are
            // right-aligned.
            Assert.Equal(new[] { EditorType.TextField, EditorType.NumericTextField, EditorType.Checkbox, EditorType.DateTime }, properties.Select(o => o.EditorType));
            Assert.Equal(new[] { LayoutAlignment.Left, LayoutAlignment.Left, LayoutAlignment.Right, LayoutAlignment.Right }, properties.Select(o => o.DetailAlignment));
            Assert.All(properties, o => Assert.Equal(LayoutStyle.RightDetail, o.Style));
            // Index 1 is Age, so its binding targets the view named View_Age.
            Assert.Equal("View_Age", form.GetBindings()[1].TargetName);
            Assert.Same(properties[1], properties[0].GetNextVisibleProperty());
        }

        [Fact]
        public void ConverterParsesOrRefuses()
        {
            Assert.Equal(42, Converter.Convert<int>("42"));
            Assert.Equal(Guid.Empty, Converter.Convert<Guid>(Guid.Empty.ToString()));
            // An unparsable bool throws, while a target type the converter does not handle, such
            // as Uri, gives null instead.
            Assert.Throws<InvalidCastException>(() => Converter.Convert<bool>("x"));
            Assert.Null(Converter.Convert(typeof(Uri), "u"));
        }

        [Fact]
        public void IndexPathsAreKeptPerGroupedItem()
        {
            var groups = new[] { new Letters { "a", "b" }, new Letters { "c" } };
            groups.UpdateIndexPath();
            // The stored paths must still be found after a garbage collection.
            GC.Collect();

            var b = groups.GetIndexPath("b");
            var c = groups.GetIndexPath("c");
            // "b" is the second item of the first group, so it is row 1, section 0.
            Assert.Equal(new[] { 1, 0 }, new[] { b.Row, b.Section });
            Assert.False(b.IsLastItem);
            Assert.Equal(1, c.Section);
            Assert.True(c.IsLastItem);
            // new string makes two equal but distinct objects. The first one must still report
            // section 0.
            var twins = new[] { new Letters { new string('d', 1) }, new Letters { new string('d', 1) } };
            twins.UpdateIndexPath();
            Assert.Equal(0, twins.GetIndexPath(twins[0][0]).Section);
            // The dotted path is followed through Customer and Address, and the last property,
            // City, is returned.
            Assert.Equal("City", typeof(Order).GetNestedProperty("Customer.Address.City").Name);
        }

        [Fact]
        public void CustomerDataKeepsKeyedValues()
        {
            var adapter = new CloudCustomerDataXmlAdapter(new XElement("Data"));
            adapter.Add("a", "1");
            adapter.Name = "Ann";

            Assert.Equal("1", adapter.Get("a"));
            Assert.Equal("Ann", adapter.Name);
            // ContainsAll is true only when every key is present, and "b" was never added.
            Assert.True(adapter.ContainsAll(new[] { "a" }));
            Assert.False(adapter.ContainsAll(new[] { "a", "b" }));
        }

        [Fact]
        public void MobileModelsCarryTheirData()
        {
            Assert.False(new MediaPickerResult(false).IsCancelled);
            Assert.True(new MediaPickerResult(true).IsCancelled);
            // The parts print comma-separated, in constructor order.
            Assert.Equal("1 Main, CA, 9000, LA, US", new PlacemarkAddress("1 Main", "CA", "9000", "LA", "US").ToString());

            var mail = new MailMessage("a@b.c", "Hi", "Body");
            mail.AddCcRecipient("d@e.f");
            Assert.Equal(new[] { "a@b.c" }, mail.ToRecipients);
            Assert.Equal(new[] { "d@e.f" }, mail.CcRecipients);
            // A default CameraCaptureSettings asks for a thumbnail 120 wide.
            Assert.Equal(120, new CameraCaptureSettings().GetImageSettings().ThumbnailWidth);
        }
    }
}
