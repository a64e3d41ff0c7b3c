/*
 * Checks the WinForms and reflection helpers against small control trees and plain objects built
 * in each test. It covers hit-testing and the widest control, image resizing and GIF frame
 * stepping, reflection over dotted property paths and method overloads, list cloning and the dark
 * and light themes. The theme test flips Configuration.EnableDarkTheme and reapplies the theme to
 * the same form.
 */
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using TwitterInAnApp;
using Xunit;

public class HelperTests
{
    /// <summary>
    /// Nested types give the reflection tests a two-level path, Company.Name.
    /// </summary>
    public class Company
    {
        public string Name { get; set; }
    }

    public class Customer
    {
        public Company Company { get; set; }
    }

    [Fact]
    public void FindControlAtPointReturnsTheDeepestVisibleControlUnderThePoint()
    {
        TestHost.ResetSettings();
        var container = new Panel { Size = new Size(100, 100) };
        var hidden = new Label { Bounds = new Rectangle(0, 0, 100, 100), Visible = false };
        var child = new Panel { Bounds = new Rectangle(10, 20, 50, 50) };
        var button = new Button { Bounds = new Rectangle(5, 5, 10, 10) };
        child.Controls.Add(button);
        container.Controls.Add(hidden);
        container.Controls.Add(child);

        // (16, 26) is (6, 6) inside child, within the button at (5, 5) to (15, 15); (40, 60) is
        // (30, 40) inside child, outside the button; (90, 90) lies only over the hidden label,
        // which is passed over, so null is expected.
        Assert.Same(button, Forms.FindControlAtPoint(container, new Point(16, 26)));
        Assert.Same(child, Forms.FindControlAtPoint(container, new Point(40, 60)));
        Assert.Null(Forms.FindControlAtPoint(container, new Point(90, 90)));
    }

    [Fact]
    public void GetWidestControlKeepsTheFirstOfEqualWidths()
    {
        var parent = new Panel();
        var labels = new[] { 80, 120, 120 }.Select(width => new Label { Width = width }).ToArray();
        parent.Controls.AddRange(labels);
        parent.Controls.Add(new Button { Width = 300 });

        // The two labels tie at 120 and the first wins; the 300-wide button is excluded by the
        // type filter.
        Assert.Same(labels[1], Forms.GetWidestControl(parent, typeof(Label)));
    }

    [Fact]
    public void ResizeImageKeepsTheRatioInsideTheBox()
    {
        var image = Images.ResizeImage(new Bitmap(200, 100), new Size(100, 100));

        // A 200 by 100 image must be halved to fit 100 by 100, giving 100 by 50.
        Assert.Equal(new Size(100, 50), image.Size);
    }

    [Fact]
    public void GifImageTurnsBackAtTheEndWithReverseAtEnd()
    {
        var gif = new Images.GifImage(Path.Combine(TestHost.OutputFolder, "data", "frames.gif")) { ReverseAtEnd = true };
        var frames = new List<int>();
        for (int i = 0; i < 6; i++)
        {
            gif.GetNextFrame();
            // The private currentFrame field is read after each step because the expected sequence
            // rests on that index.
            frames.Add((int)TestHost.GetField(gif, "currentFrame"));
        }

        // The index climbs to 2, repeats it once as it turns, and then counts down.
        Assert.Equal(new[] { 0, 1, 2, 2, 1, 0 }, frames.ToArray());
    }

    [Fact]
    public void ReflectionGetsAndSetsADottedPathAndSetsAnEnumFromItsName()
    {
        var customer = new Customer { Company = new Company { Name = "Old" } };

        Assert.True(Reflection.SetPropertyValue("Company.Name", customer, "New"));
        Assert.Equal("New", customer.Company.Name);
        // Reading the path back works in lower case, so path segments are matched without regard
        // to case.
        Assert.Equal("New", Reflection.GetPropertyValue("company.name", customer));

        var panel = new Panel();
        // The string "Fill" must be turned into the DockStyle value it names.
        Assert.True(Reflection.SetPropertyValue(panel, Reflection.GetProperty(typeof(Panel), "Dock"), "Fill"));
        Assert.Equal(DockStyle.Fill, panel.Dock);
    }

    [Fact]
    public void ReflectionCreatesAMissingOwnerOnADottedPathAndClearsAnObjectMember()
    {
        var customer = new Customer();

        // Company starts null, so the helper must create it before setting Name.
        Assert.True(Reflection.SetPropertyValue("Company.Name", customer, "New"));
        Assert.Equal("New", customer.Company.Name);

        Assert.True(Reflection.SetPropertyValue("Company", customer, null));
        Assert.Null(customer.Company);
    }

    /// <summary>
    /// The two Send overloads take the same number of parameters and differ only in their parameter
    /// names and types.
    /// </summary>
    public class Overloads
    {
        public void Run() { }
        public void Send(int to, int after) { }
        public void Send(string from, string before) { }
    }

    [Fact]
    public void ReflectionGetMethodFindsAParameterlessMethodAndTheOverloadWhoseNamesMatch()
    {
        Assert.Equal("Run", Reflection.GetMethod(typeof(Overloads), "run").Name);
        // Parameter names decide the overload, so "from" and "before" select the string version.
        Assert.Equal("before", Reflection.GetMethod(typeof(Overloads), "Send", "from", "before").GetParameters()[1].Name);
    }

    [Fact]
    public void ACloneableListCloneIsASeparateListWithTheSameItems()
    {
        var item = new object();
        var list = new CloneableList<object>(new List<object> { item });

        var clone = list.Clone();
        clone.Add(new object());

        // The clone shares its items but not its list: the item added to the clone leaves the
        // original with one entry.
        Assert.Same(item, clone[0]);
        Assert.Single(list);
    }

    [Fact]
    public void TheDarkThemeColoursTheFormAndItsControlsAndTheLightThemeRestoresTheSystemColours()
    {
        TestHost.ResetSettings();
        var form = new Form();
        var label = new Label();
        var panel = new Panel();
        var splitter = new SplitContainer();
        panel.Controls.Add(label);
        form.Controls.Add(panel);
        form.Controls.Add(splitter);

        Configuration.EnableDarkTheme = true;
        Theme.ApplyTheme(form);
        // The colour reaches both the form and a label nested inside a panel, so the theme walks
        // the whole control tree.
        Assert.Equal(ColorTranslator.FromHtml("#303236").ToArgb(), form.BackColor.ToArgb());
        Assert.Equal(ColorTranslator.FromHtml("#303236").ToArgb(), label.BackColor.ToArgb());
        Assert.Equal(Color.White.ToArgb(), label.ForeColor.ToArgb());
        // The split container is expected to be white, unlike the other controls.
        Assert.Equal(Color.White.ToArgb(), splitter.BackColor.ToArgb());

        Configuration.EnableDarkTheme = false;
        Theme.ApplyTheme(form);
        Assert.Equal(SystemColors.Control.ToArgb(), label.BackColor.ToArgb());
        Assert.Equal(SystemColors.ControlText.ToArgb(), label.ForeColor.ToArgb());
    }
}
