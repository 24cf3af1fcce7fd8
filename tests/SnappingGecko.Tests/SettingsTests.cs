/*
 * Tests for the settings singleton and the colour swatch. Resetting restores the defaults and
 * raises a change for each property, and dropping a serialized chunk on a swatch takes its colour,
 * raising ColourChanged only when a colour was present.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using GH_IO.Serialization;
using norneVik.Rhino.SnappingGecko.Settings;
using Xunit;

namespace norneVik.Rhino.SnappingGecko.Tests
{
    public class SettingsTests
    {
        [Fact]
        public void ResetSettings_BringsChangedValuesBack_AndRaisesEachName()
        {
            SnapSettings settings = SnapSettings.Instance;
            settings.SnapToEdges = false;
            settings.SnapToWires_Distance = 3;
            settings.SnapRadius = 5;
            var raised = new List<string>();
            PropertyChangedEventHandler handler = (sender, e) => raised.Add(e.PropertyName);
            settings.PropertyChanged += handler;
            settings.ResetSettings();
            // Removed so that the singleton, which outlives this test, no longer adds to the list.
            settings.PropertyChanged -= handler;

            Assert.True(settings.SnapToEdges);
            Assert.Equal(10, settings.SnapToWires_Distance);
            Assert.Equal(double.PositiveInfinity, settings.SnapRadius);
            // Distinct counts names, so a property that was raised twice still counts once.
            Assert.Equal(11, raised.Distinct().Count());
        }

        /// <summary>
        /// The subclass exists to reach the protected OnDragDrop, with the chunk passed as XML
        /// text.
        /// </summary>
        class DropTarget : GH_ColourSwatchDelayed
        {
            public void Drop(string text) =>
                OnDragDrop(new DragEventArgs(new DataObject(DataFormats.Text, text), 0, 0, 0, DragDropEffects.Copy, DragDropEffects.Copy));
        }

        [Fact]
        public void ColourSwatch_TakesTheColourOfADroppedChunk()
        {
            var swatch = new DropTarget();
            int changes = 0;
            swatch.ColourChanged += (sender, e) => changes++;

            swatch.Drop(new GH_LooseChunk("DragDropData").Serialize_Xml());
            // A chunk with no Colour item leaves the swatch hot pink and raises no change event.
            Assert.Equal(Color.HotPink.ToArgb(), swatch.Colour.ToArgb());
            Assert.Equal(0, changes);

            var chunk = new GH_LooseChunk("DragDropData");
            chunk.SetDrawingColor("Colour", Color.Teal);
            swatch.Drop(chunk.Serialize_Xml());
            Assert.Equal(Color.Teal.ToArgb(), swatch.Colour.ToArgb());
            Assert.Equal(1, changes);
        }
    }
}
