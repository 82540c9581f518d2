// The operator's data: view modes, the RAPID data view, data settings and data selection.
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DRAVEVIO.Robotics.IntegratedVision;
using DRAVEVIO.Robotics.Tps.Windows.Forms;
using Xunit;
using Button = System.Windows.Forms.Button;
using ComboBox = System.Windows.Forms.ComboBox;
using ListBox = System.Windows.Forms.ListBox;
using MenuItem = System.Windows.Forms.MenuItem;

namespace IntegratedVision.Tests
{
    /// <summary>
    /// Checks how the operator view shows and edits the RAPID data kept per camera job. Each test
    /// writes IVSetup.xml under Home/IV with WriteSetup and Item, and may change values in the
    /// controller's RAPID.txt with SetRapid. It then opens the operator view on Camera1 (job
    /// PartCheck), and reads the data view's caption and rows, the data settings slots, or the
    /// combos of the data selection pad. Rows are read as the user sees them: visible pages from
    /// left to right, and rows within a page from top to bottom. The worked numbers show 7 rows per
    /// page and 35 slots per job.
    /// </summary>
    public class DataTests : Sandbox
    {
        string SetupFile { get { return Path.Combine(Home, "IV", "IVSetup.xml"); } }

        /// <summary>Stores IVSetup.xml with these jobs of Camera1 (job name, then its DataItem elements).</summary>
        void WriteSetup(params string[] jobs)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(SetupFile));
            string xml = "";
            // jobs holds pairs: an even index is the job name and the next index holds its
            // DataItem elements.
            for (int i = 0; i < jobs.Length; i += 2)
                xml += "<Job Name='" + jobs[i] + "'><JobData>" + jobs[i + 1] + "</JobData></Job>";
            File.WriteAllText(SetupFile, "<ViewItems><Cameras><Camera Name='Camera1'><Jobs>" + xml + "</Jobs></Camera></Cameras></ViewItems>");
        }

        static string Item(int index, string variable, string field = null, string text = null)
        {
            // With no variable the item is a label; Item(2, "MainModule/counter") gives
            // IsLabel='false' and the variable RAPID/T_ROB1/MainModule/counter.
            return "<DataItem Index='" + index + "' IsLabel='" + (variable == null ? "true" : "false") + "'>"
                + (text == null ? "" : "<Text>" + text + "</Text>")
                + (variable == null ? "" : "<VariableName>RAPID/T_ROB1/" + variable + "</VariableName>")
                + (field == null ? "" : "<FieldName>" + field + "</FieldName>") + "</DataItem>";
        }

        void SetRapid(string from, string to)
        {
            string file = Path.Combine(ControllerFolder, "RAPID.txt");
            // Every occurrence is replaced, and if from is not found the file stays the same.
            File.WriteAllText(file, File.ReadAllText(file).Replace(from, to));
        }

        /// <summary>The operator view, shown and connected to Camera1 (job PartCheck).</summary>
        TpsForm_Operator OpenOperator()
        {
            var op = new TpsForm_Operator();
            op.Show();
            // Waits for the job name rather than the connection state, because the rows depend on
            // the job.
            Assert.True(Pump(() => op.CurrentJob == "PartCheck"));
            return op;
        }

        static string Caption(TpsForm_Operator op)
        {
            return Get<Label>(op.RapidDataView, "_caption").Text;
        }

        /// <summary>The rows of the shown pages, top to bottom: "caption=value" ("caption" for a label row).</summary>
        static List<string> Rows(TpsForm_Operator op)
        {
            // A row with an empty value shows its name alone, and an empty slot gives "".
            return op.RapidDataView.Controls.OfType<Panel>().Where(p => p.Visible).OrderBy(p => p.Left)
                .SelectMany(p => p.Controls.OfType<TpsControl_DataItem>().OrderBy(r => r.Top))
                .Select(r => r.DataValue == "" ? r.DataName : r.DataName + "=" + r.DataValue).ToList();
        }

        static T Open<T>() where T : Form
        {
            T form = null;
            // The assignment inside the condition keeps the first visible open form of that type
            // once it appears.
            Assert.True(Pump(() => (form = Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible)) != null));
            return form;
        }

        static void Choose(Form dialog, string button, string text = null)
        {
            // The cast means text may only be given when the dialog is an AlphaPad.
            if (text != null)
                ((AlphaPad)dialog).SelectedText = text;
            Click(dialog, button);
        }

        static string[] Entries(ComboBox combo)
        {
            // GetItemText returns each entry's text as the combo shows it.
            return combo.Items.Cast<object>().Select(combo.GetItemText).ToArray();
        }

        static void Select(ComboBox combo, string entry)
        {
            // An entry that is not listed gives -1, which clears the selection; DoEvents lets the
            // pad fill the next level.
            combo.SelectedIndex = System.Array.IndexOf(Entries(combo), entry);
            Application.DoEvents();
        }

        static ComboBox Combo(DataSelectionPad pad, string name)
        {
            return Get<ComboBox>(Get<TpsControl_DataSelection>(pad, "_selection"), name);
        }

        /// <summary>Selects a row of the data settings list and presses one of its buttons.</summary>
        static void Press(TpsControl_DataEditList list, int row, string button)
        {
            Get<ListBox>(list, "_itemListBox").SelectedIndex = row;
            Get<Button>(list, button).PerformClick();
            // Lets a dialog opened by the button appear before the test looks for it.
            Application.DoEvents();
        }

        static string[] Slots(TpsControl_DataEditList list, int count)
        {
            // Each slot reads as "index: text", for example "5: Label: Old".
            return Get<ListBox>(list, "_itemListBox").Items.Cast<object>().Take(count).Select(o => o.ToString()).ToArray();
        }

        TpsForm_DataSettings OpenSettings(TpsForm_Operator op)
        {
            Click(Get<MenuItem>(op, "menuItem_Config"));
            return Open<TpsForm_DataSettings>();
        }

        [Fact]
        public void ViewModesReLayOutTheOperatorView()
        {
            var op = OpenOperator();
            var image = Get<Control>(op, "_cnxHmiDisplay");
            var data = op.RapidDataView;
            Click(Get<MenuItem>(op, "menuItem_Image"));
            Assert.Equal(new Size(640, 320), image.Size);
            // In Image mode the data view shrinks to nothing instead of being hidden.
            Assert.Equal(Size.Empty, data.Size);
            Click(Get<MenuItem>(op, "menuItem_Results"));
            Assert.Equal(new Rectangle(0, 0, 634, 242), data.Bounds);
            Assert.True(data.Visible);
            Click(Get<MenuItem>(op, "menuItem_ImageAndResults"));
            Assert.Equal(new Rectangle(0, 0, 317, 242), image.Bounds);
            // Image and results splits the 634-pixel width into two halves of 317.
            Assert.Equal(new Rectangle(317, 0, 317, 242), data.Bounds);
            Assert.True(Get<MenuItem>(op, "menuItem_ImageAndResults").Checked && !Get<MenuItem>(op, "menuItem_Image").Checked);
        }

        [Fact]
        public void RapidDataViewShowsTheStoredItemsWithLiveValuesAndPages()
        {
            // PartCheck's last item has index 9, so with 7 rows per page it lands on page 2,
            // giving "1(2)"; Default only uses indices 0 and 6, giving "1(1)".
            WriteSetup("PartCheck", Item(1, null, text: "Vision") + Item(2, "MainModule/counter") + Item(3, "VisionData/part1", "angle", "Angle")
                    + Item(4, "VisionData/gone") + Item(5, "VisionData/part1", "size") + Item(9, "MainModule/message", text: "Text"),
                "Default", Item(0, "VisionData/score", text: "Score") + Item(6, null, text: "End"));
            var op = OpenOperator();
            Assert.Equal("RAPID data - 1(2)", Caption(op));
            // A num shows two decimals (counter 12.35) and a record field shows its own text
            // (45.12345); an item with no text is named after its variable, an unknown variable
            // shows its full path in brackets, and a missing field is marked "[not available]".
            Assert.Equal(new[] { "", "Vision", "counter=12.35", "Angle=45.12345", "[RAPID/T_ROB1/VisionData/gone]", "part1.size [not available]", "" }, Rows(op));

            SetRapid("12.34567", "7.891");
            SetRapid("45.12345", "-3.14159");
            SetRapid("Waiting for part", "Part seen");
            // 7.891 rounds to 7.89, while the field keeps all five decimals of -3.14159.
            Assert.True(Pump(() => Rows(op)[2] == "counter=7.89" && Rows(op)[3] == "Angle=-3.14159"));

            var right = Get<Button>(op.RapidDataView, "_rightButton");
            Assert.False(right.Visible);
            // The page button is hidden until the data view is pressed, and the press is sent
            // through its OnMouseDown.
            Call(op.RapidDataView, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 50, 50, 0));
            Assert.True(right.Visible);
            right.PerformClick();
            Assert.Equal("RAPID data - 2(2)", Caption(op));
            // Page 2 shows slots 7 to 9, and the message row picks up the new RAPID text.
            Assert.True(Pump(() => Rows(op).SequenceEqual(new[] { "", "", "Text=Part seen" })));

            Click(Get<MenuItem>(op, "menuItem_Default"));
            Assert.Equal("RAPID data - Default - 1(1)", Caption(op));
            Assert.Equal(new[] { "Score=0.99", "", "", "", "", "", "End" }, Rows(op));
            // The second click leaves Default mode again, back on PartCheck.
            Click(Get<MenuItem>(op, "menuItem_Default"));

            // Blanking PartCheck in the network text leaves Camera1 with no job, so the caption
            // says so and no rows are shown.
            WriteNetwork(text => text.Replace("| PartCheck |", "|  |"));
            Assert.True(Pump(() => Caption(op) == "RAPID data - No active job"));
            Assert.Empty(Rows(op));
        }

        [Fact]
        public void RecordFieldRowsShowTheChosenField()
        {
            WriteSetup("PartCheck", Item(0, "VisionData/part1", "x") + Item(1, "VisionData/part1", "y")
                + Item(2, "VisionData/part1", "angle") + Item(3, "VisionData/part1", "id") + Item(4, "VisionData/score", "x"));
            var op = OpenOperator();
            // A field row with no text is named after its field; score is a num, so it has no
            // field x.
            Assert.Equal(new[] { "x=100.5", "y=200.25", "angle=45.12345", "id=A-01", "score.x [not available]" }, Rows(op));
            SetRapid("[100.5,200.25,45.12345,\"A-01\"]", "[1.23456,2,3,\"B-02\"]");
            Assert.True(Pump(() => Rows(op).SequenceEqual(new[] { "x=1.23456", "y=2", "angle=3", "id=B-02", "score.x [not available]" })));
        }

        [Fact]
        public void DataSettingsEditsTheSlotsAndSaveShowsThemInTheView()
        {
            WriteSetup("PartCheck", Item(5, null, text: "Old"));
            var op = OpenOperator();
            var settings = OpenSettings(op);
            var list = Get<TpsControl_DataEditList>(settings, "_editList");
            var save = Get<MenuItem>(settings, "_saveMenuItem");
            Assert.Equal("Data settings - [Camera1, PartCheck]", Get<Label>(settings, "_caption").Text);
            // Each job has 35 slots, whether or not they are filled.
            Assert.Equal(35, Get<ListBox>(list, "_itemListBox").Items.Count);
            Assert.Equal("5: Label: Old", Slots(list, 6)[5]);
            Assert.False(save.Enabled);

            Press(list, 0, "_resetButton");
            Press(list, 3, "_selectButton");
            var pad = Open<DataSelectionPad>();
            Select(Combo(pad, "_moduleComboBox"), "MainModule");
            Select(Combo(pad, "_dataTypeComboBox"), "num");
            Select(Combo(pad, "_variableComboBox"), "counter");
            Choose(pad, "OK");
            Press(list, 3, "_upButton");
            Press(list, 1, "_labelButton");
            Choose(Open<AlphaPad>(), "OK", "Vision");
            Press(list, 0, "_labelButton");
            Choose(Open<AlphaPad>(), "OK", "Temp");
            Press(list, 0, "_clearButton");
            // Reset on row 0 also emptied slot 5, so it clears every slot; the counter, set in
            // slot 3, was then moved up to slot 2.
            Assert.Equal(new[] { "0: ", "1: Label: Vision", "2: Data: T_ROB1 - MainModule - counter", "3: ", "4: ", "5: " }, Slots(list, 6));
            Assert.True(save.Enabled);
            Click(Get<MenuItem>(settings, "_closeMenuItem"));
            // Back on the unsaved-changes box keeps the settings open.
            Press(MessageBoxWith("unsaved changes"), "Back");
            Assert.True(settings.Visible);

            Click(save);
            Assert.False(save.Enabled);
            string xml = File.ReadAllText(SetupFile);
            // Only filled slots are stored, so two DataItem elements remain.
            Assert.Equal(2, xml.Split(new[] { "<DataItem " }, 0).Length - 1);
            Assert.DoesNotContain("Old", xml);
            // Saving updates the operator view at once.
            Assert.Equal(new[] { "", "Vision", "counter=12.35" }, Rows(op));
            Press(list, 2, "_upButton");
            Assert.Equal(new[] { "0: ", "1: Data: T_ROB1 - MainModule - counter", "2: Label: Vision" }, Slots(list, 3));
            Click(save);
            Assert.Equal(new[] { "", "counter=12.35", "Vision" }, Rows(op));
            Click(Get<MenuItem>(settings, "_closeMenuItem"));
            Assert.False(settings.Visible);
        }

        [Fact]
        public void MovingTheFirstSlotUpOrTheLastDownOnlyMarksDirtyAndContinueDiscardsTheEdits()
        {
            WriteSetup("PartCheck", Item(0, null, text: "First") + Item(34, null, text: "Last"));
            var op = OpenOperator();
            var settings = OpenSettings(op);
            var list = Get<TpsControl_DataEditList>(settings, "_editList");
            // Up on the first slot and down on the last move nothing, but they still mark the list
            // dirty.
            Press(list, 0, "_upButton");
            Assert.True(list.IsDirty);
            // Cleared so the second move can be checked by itself.
            list.IsDirty = false;
            Press(list, 34, "_downButton");
            Assert.True(list.IsDirty);
            string[] slots = Slots(list, 35);
            Assert.Equal("0: Label: First", slots[0]);
            Assert.Equal("34: Label: Last", slots[34]);
            // 35 distinct entries show that nothing was copied or lost.
            Assert.Equal(35, slots.Distinct().Count());

            Press(list, 0, "_clearButton");
            Click(Get<MenuItem>(settings, "_closeMenuItem"));
            // Continue closes the settings without saving, so the cleared First slot stays in the
            // file.
            Press(MessageBoxWith("unsaved changes"), "Continue");
            Assert.False(settings.Visible);
            Click(Get<MenuItem>(op, "menuItem_Default"));
            Click(Get<MenuItem>(op, "menuItem_Default"));
            // Slot 34 falls on page 5, since 34 / 7 rounds down to 4, the fifth page from 0.
            Assert.Equal("RAPID data - 1(5)", Caption(op));
            Assert.Equal("First", Rows(op)[0]);
        }

        [Fact]
        public void DefaultModeEditsAndSavesTheDefaultJob()
        {
            WriteSetup("PartCheck", Item(0, null, text: "Job"));
            var op = OpenOperator();
            Click(Get<MenuItem>(op, "menuItem_Default"));
            var settings = OpenSettings(op);
            var list = Get<TpsControl_DataEditList>(settings, "_editList");
            Assert.Equal("Data settings - [Camera1, Default]", Get<Label>(settings, "_caption").Text);
            // The Default job starts empty; PartCheck's "Job" label is not shown here.
            Assert.Equal("0: ", Slots(list, 1)[0]);
            Press(list, 0, "_labelButton");
            Choose(Open<AlphaPad>(), "OK", "Any job");
            Click(Get<MenuItem>(settings, "_saveMenuItem"));
            Assert.Contains("<Job Name=\"Default\">", File.ReadAllText(SetupFile));
            // Saving the Default job rewrites the file but keeps PartCheck's job.
            Assert.Contains("<Job Name=\"PartCheck\">", File.ReadAllText(SetupFile));
            Assert.Equal("RAPID data - Default - 1(1)", Caption(op));
            Assert.Equal(new[] { "Any job" }, Rows(op));
        }

        [Fact]
        public void DataSelectionFillsEachLevelFromTheOneBeforeAndReselectsAnItem()
        {
            // Adds an empty module, Spare, to the task before ENDTASK.
            SetRapid("\nENDTASK", "\n  MODULE Spare\n  ENDMODULE\nENDTASK");
            using (var op = new TpsForm_Operator(true))
            using (var pad = new DataSelectionPad(op, new DataItem { IsLabel = true, Text = "" }))
            {
                pad.ShowMe(op);
                Assert.Equal(new[] { "T_ROB1" }, Entries(Combo(pad, "_taskComboBox")));
                Assert.Equal(new[] { "All", "MainModule", "Spare", "VisionData" }, Entries(Combo(pad, "_moduleComboBox")));
                // Entries under All carry their module in padded form, so runs of spaces are
                // collapsed before they are compared.
                Assert.Contains("partdata (MainModule)", Entries(Combo(pad, "_dataTypeComboBox")).Select(e => string.Join(" ", e.Split(new[] { ' ' }, System.StringSplitOptions.RemoveEmptyEntries))));
                Select(Combo(pad, "_moduleComboBox"), "Spare");
                // Spare declares no data, so no data types are offered.
                Assert.Empty(Entries(Combo(pad, "_dataTypeComboBox")));
                Select(Combo(pad, "_moduleComboBox"), "VisionData");
                Assert.Equal(new[] { "bool", "num", "partdata", "string" }, Entries(Combo(pad, "_dataTypeComboBox")));
                Select(Combo(pad, "_dataTypeComboBox"), "partdata");
                Assert.Equal(new[] { "lastPart", "part1" }, Entries(Combo(pad, "_variableComboBox")));
                Select(Combo(pad, "_variableComboBox"), "part1");
                // The record's fields appear as x, y, angle, id, not in alphabetical order.
                Assert.Equal(new[] { "x", "y", "angle", "id" }, Entries(Combo(pad, "_recordFieldComboBox")));
                Assert.True(Combo(pad, "_recordFieldComboBox").Visible);
                Select(Combo(pad, "_recordFieldComboBox"), "angle");
                Assert.Equal("RAPID/T_ROB1/VisionData/part1", pad.Value.VariableName);
                Assert.Equal("angle", pad.Value.FieldName);
                Select(Combo(pad, "_dataTypeComboBox"), "num");
                Assert.Equal(new[] { "counter", "speed", "score" }, Entries(Combo(pad, "_variableComboBox")));
                Select(Combo(pad, "_variableComboBox"), "score");
                // A num has no fields, so the field combo is hidden.
                Assert.False(Combo(pad, "_recordFieldComboBox").Visible);
                Assert.Equal("RAPID/T_ROB1/VisionData/score", pad.Value.VariableName);

                var item = new DataItem { Text = "Angle", VariableName = "RAPID/T_ROB1/VisionData/part1", FieldName = "y" };
                var again = new DataSelectionPad(op, item);
                again.ShowMe(op);
                // A pad opened for an existing item selects every level again from its variable
                // and field.
                Assert.Equal(new[] { "T_ROB1", "VisionData", "partdata", "part1", "y" },
                    new[] { "_taskComboBox", "_moduleComboBox", "_dataTypeComboBox", "_variableComboBox", "_recordFieldComboBox" }.Select(c => Combo(again, c).Text));
                Assert.Equal("Angle", again.Value.Text);
                Assert.Equal("RAPID/T_ROB1/VisionData/part1", again.Value.VariableName);
                Get<Button>(again, "_labelButton").PerformClick();
                var keyboard = Open<AlphaPad>();
                // The keyboard opens with the item's current text.
                Assert.Equal("Angle", keyboard.SelectedText);
                Choose(keyboard, "OK", "Y of part1");
                Assert.Equal("Y of part1", Get<Label>(again, "_valueLabel").Text);
                Assert.Equal("Y of part1", again.Value.Text);
                // Changing the text keeps the chosen field.
                Assert.Equal("y", again.Value.FieldName);
            }
        }
    }
}
