/*
 * Drives the configurator's OPC client the way its window does. A temporary simulation file, named
 * by the OPCTOOLBOX_SIMULATION variable, defines two servers. The client initializes, connects to
 * one URL, and its session is browsed level by level with branch and leaf filters. The test then
 * terminates, tries a server absent from the file, and checks that both connecting and browsing
 * fail. The finally block restores the variable and deletes the file, so later tests see the
 * previous setting.
 */
using System;
using System.IO;
using System.Linq;
using Calrito.OPCToolbox;
using Calrito.OPCToolbox.Client;
using DABrowse;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The configurator's (028) browse of the selected server, through its DABrowse client as MainWindow's
    /// InitOPC/InitOPCTree and treeRoot_Expanded call it (the window itself needs WPF).
    /// </summary>
    public class OpcConfiguratorTests
    {
        /// <summary>
        /// Matches the first bracketed header written into the simulation file, so only that
        /// section's items may appear in the browse results.
        /// </summary>
        const string Url = "opcda:///Test.Simulation/";

        /// <summary>
        /// Browses the children of element with one element type filter and asserts that the call
        /// succeeds. Every returned element's IsLeaf must agree with the filter. The results come
        /// back as sorted "Name=ItemId" strings, so the expected arrays do not depend on the order
        /// the server returns.
        /// </summary>
        static string[] Browse(MyDaSession session, DaAddressSpaceElement element, EnumAddressSpaceElementType type)
        {
            DaAddressSpaceElement[] elements;
            DaAddressSpaceElementBrowseOptions options = new DaAddressSpaceElementBrowseOptions { ElementTypeFilter = type };
            Assert.True(ResultCode.SUCCEEDED(session.Browse(element.ItemId, element.ItemPath, options, out elements, null)));
            // Checks that the filter really separates branches from leaves: a LEAF request yields
            // only leaves, and any other filter yields none.
            Assert.All(elements, e => Assert.Equal(type == EnumAddressSpaceElementType.LEAF, e.IsLeaf));
            return elements.Select(e => e.Name + "=" + e.ItemId).OrderBy(s => s).ToArray();
        }

        [Fact]
        public void Browse_the_address_space_of_the_selected_server()
        {
            string sim = Path.GetTempFileName(), before = Environment.GetEnvironmentVariable("OPCTOOLBOX_SIMULATION");
            // Items follow their bracketed server URL, and dotted ids build the tree:
            // Halle1.Kessel.Temperatur gives branch Halle1, branch Kessel and leaf Temperatur.
            // Halle9.Pumpe belongs to the other server and must never show up here.
            File.WriteAllLines(sim, new[] { "[" + Url + "]", "Halle1.Kessel.Temperatur = 65.5 0.25", "Halle1.Kessel.Druck = 2",
                "Halle1.Zaehler = 1200", "Aussen = 3", "[opcda:///Other/]", "Halle9.Pumpe = 1" });
            Environment.SetEnvironmentVariable("OPCTOOLBOX_SIMULATION", sim);
            try
            {
                OutProc outProc = new OutProc();
                outProc.CreateOpcClient();
                OpcClient client = outProc.OpcClient;
                Assert.True(ResultCode.SUCCEEDED(client.Initialize()));
                Assert.True(ResultCode.SUCCEEDED(client.InitializeDaObjects(Url)));
                MyDaSession session = client.GetSession();
                Assert.True(session.isConnected());

                // An element with empty id and path and no session stands for the top of the
                // address space.
                DaAddressSpaceElement root = new DaAddressSpaceElement(EnumAddressSpaceElementType.BRANCH, string.Empty, string.Empty, string.Empty, 0, null);
                Assert.Equal(new[] { "Halle1=Halle1" }, Browse(session, root, EnumAddressSpaceElementType.BRANCH));
                Assert.Equal(new[] { "Aussen=Aussen" }, Browse(session, root, EnumAddressSpaceElementType.LEAF));
                // Below the top level, Name and ItemId differ: the id is the full dotted path,
                // while Name is only its last part.
                DaAddressSpaceElement halle1 = new DaAddressSpaceElement(EnumAddressSpaceElementType.BRANCH, "Halle1", "Halle1", string.Empty, 0, session);
                Assert.Equal(new[] { "Kessel=Halle1.Kessel" }, Browse(session, halle1, EnumAddressSpaceElementType.BRANCH));
                Assert.Equal(new[] { "Zaehler=Halle1.Zaehler" }, Browse(session, halle1, EnumAddressSpaceElementType.LEAF));
                DaAddressSpaceElement kessel = new DaAddressSpaceElement(EnumAddressSpaceElementType.BRANCH, "Kessel", "Halle1.Kessel", string.Empty, 0, session);
                // Kessel holds only leaves, so the branch filter returns an empty array rather
                // than failing.
                Assert.Empty(Browse(session, kessel, EnumAddressSpaceElementType.BRANCH));
                Assert.Equal(new[] { "Druck=Halle1.Kessel.Druck", "Temperatur=Halle1.Kessel.Temperatur" }, Browse(session, kessel, EnumAddressSpaceElementType.LEAF));

                // a new selection closes the session first; a server the computer does not have is not connected
                client.Terminate();
                // Terminate disconnects the session object obtained earlier, not just the client.
                Assert.False(session.isConnected());
                Assert.True(ResultCode.SUCCEEDED(client.Initialize()));
                // Fails because no section of the simulation file names this URL.
                Assert.False(ResultCode.SUCCEEDED(client.InitializeDaObjects("opcda:///Missing/")));
                Assert.False(client.GetSession().isConnected());
                DaAddressSpaceElement[] none;
                // Browsing through the unconnected session must fail too, instead of returning an
                // empty list.
                Assert.False(ResultCode.SUCCEEDED(client.GetSession().Browse(string.Empty, string.Empty,
                    new DaAddressSpaceElementBrowseOptions(), out none, client.GetExecutionOptions())));
                client.Terminate();
            }
            finally
            {
                // Runs even when the test fails; a null value removes the variable again.
                Environment.SetEnvironmentVariable("OPCTOOLBOX_SIMULATION", before);
                File.Delete(sim);
            }
        }
    }
}
