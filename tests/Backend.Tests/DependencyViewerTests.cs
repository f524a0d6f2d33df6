/*
 * Exercises the dependency-viewer engine without a live database. Connections are built from XML
 * so their server details are already filled in, object names are parsed and formatted, and
 * engines are saved, reloaded, reported on and resolved over a model placed in the process-wide
 * database cache. Every test except the last uses KnownConnection. The last builds a connection to
 * a loopback port to check that a failed connection surfaces as a SqlException and leaves no
 * server behind.
 */
using System;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Xml;
using Xunit;
using ZalriLio.DependencyViewer.Engine;
using ZalriLio.DependencyViewer.Engine.Reporting;
using ZalriLio.Util;
using Model = ZalriLio.SQLCompare.Engine;

namespace Backend.Tests
{
    public class DependencyViewerTests
    {
        // A server whose details are already known, so nothing connects to it.
        private static ConnectionProperties KnownConnection(string server, string database)
        {
            // Server and database are concatenated into the markup unescaped, so callers must pass
            // plain names with no XML special characters, or the reader below fails.
            string xml = "<ConnectionProperties><Server>" + server + "</Server><Database>" + database + "</Database>"
                + "<Username>sa</Username><PersistPassword>No</PersistPassword><UseIntegratedSecurity>No</UseIntegratedSecurity>"
                + "<SqlServerVersion>Sql2016</SqlServerVersion><CultureLCID>1033</CultureLCID><CaseSensitive>False</CaseSensitive>"
                + "<HashCode>0</HashCode><HasCalculatedHashCode>False</HasCalculatedHashCode></ConnectionProperties>";
            using (XmlReader reader = XmlReader.Create(new StringReader(xml)))
            {
                // A newly created reader sits before the root element; MoveToContent moves it onto
                // ConnectionProperties, where the constructor starts reading.
                reader.MoveToContent();
                return new ConnectionProperties(reader);
            }
        }

        [Fact]
        public void DatabaseObjectName_ParsesAndFormatsOneToFourPartAndQuotedNames()
        {
            // A one-part name has no owner, and ToString wraps each part in brackets even when the
            // input had none.
            var one = new DatabaseObjectName("Orders", false);
            Assert.Equal(1, one.NumberOfParts);
            Assert.Null(one.Owner);
            Assert.Equal("[Orders]", one.ToString());

            // The empty middle part still counts, so "Sales..Orders" has three parts with a null
            // owner, and formatting keeps the empty slot as "..".
            var three = new DatabaseObjectName("Sales..Orders", false);
            Assert.Equal(3, three.NumberOfParts);
            Assert.Equal("Sales", three.Database);
            Assert.Null(three.Owner);
            Assert.Equal("[Sales]..[Orders]", three.ToString());

            // Four parts fill server, database, owner and name from left to right, and brackets
            // let a part hold a space.
            var four = new DatabaseObjectName("[srv].[Sales].[dbo].[Order Lines]", false);
            Assert.Equal(new[] { "srv", "Sales", "dbo", "Order Lines" }, new[] { four.Server, four.Database, four.Owner, four.Name });

            // The brackets keep the dot in "sales.eu" inside one part, so the name has two parts
            // and that part becomes the owner.
            var quoted = new DatabaseObjectName("[sales.eu].[a]", false);
            Assert.Equal(2, quoted.NumberOfParts);
            Assert.Equal("sales.eu", quoted.Owner);
            Assert.Equal("[sales.eu].[a]", quoted.ToString());
        }

        [Fact]
        public void DatabaseObjectName_RejectsTooManyPartsAndAnEmptyName()
        {
            // Five parts are more than the four-part maximum. The exception message carries the
            // text as given, so the caller can see which name failed.
            var tooMany = Assert.Throws<ArgumentOutOfRangeException>(() => new DatabaseObjectName("a.b.c.d.e", false));
            Assert.Contains("a.b.c.d.e", tooMany.Message);
            // A trailing dot leaves the last part, the object name itself, empty, and that is
            // rejected. An empty middle part, as in "Sales..Orders", is accepted.
            var empty = Assert.Throws<ArgumentOutOfRangeException>(() => new DatabaseObjectName("dbo.", false));
            Assert.Contains("dbo.", empty.Message);
        }

        [Fact]
        public void ConnectionProperties_RoundTripsThroughXmlAndIsImmutableOnceHashed()
        {
            ConnectionProperties conn = KnownConnection("127.0.0.1", "Sales");
            string xml = conn.ToXml();
            ConnectionProperties copy;
            using (XmlReader reader = XmlReader.Create(new StringReader(xml)))
            {
                reader.MoveToContent();
                copy = ConnectionProperties.FromXml(reader);
            }
            // Equal compares the two instances by value. Reserialising the copy then has to give
            // the same XML text, so ToXml is stable across a round trip.
            Assert.Equal(conn, copy);
            Assert.Equal(xml, copy.ToXml());

            // Once conn has been serialised and compared, setting one of its properties is
            // expected to throw instead of changing the value.
            Assert.Throws<InvalidOperationException>(() => conn.Database = "Other");
        }

        [Fact]
        public void Engine_SavedWithServersLoadsBackWithTheirConnections()
        {
            // The stream is created outside the first engine's using block so it outlives that
            // engine and can feed the second one.
            var memory = new MemoryStream();
            using (var engine = new DependencyViewerEngine())
            {
                engine.Network.CreateAndAddServer(KnownConnection("alpha", "Sales"));
                engine.Network.CreateAndAddServer(KnownConnection("beta", "Stock"));
                engine.Save(memory);
            }

            // Save leaves the stream positioned at its end; without rewinding, the loading
            // constructor would read nothing.
            memory.Position = 0;
            using (var loaded = new DependencyViewerEngine(memory))
            {
                // The test does not rely on the order in which servers come back, so it sorts them
                // by name before comparing.
                var servers = loaded.Network.Servers.Cast<IServer>().OrderBy(s => s.Name).ToList();
                Assert.Equal(new[] { "alpha", "beta" }, servers.Select(s => s.Name));
                // A connection rebuilt from the same XML is expected to equal the restored one, so
                // loading restores every field that Equals compares.
                Assert.Equal(KnownConnection("beta", "Stock"), servers[1].ConnectionProperties);
                Assert.NotNull(loaded.GetServer("alpha"));

                // The loaded engine re-raises its restored network's events.
                int started = 0;
                // The handler is attached to the loaded engine, not to its network. A count of
                // exactly one after one resolution shows the engine relays its restored network's
                // event once.
                loaded.StandardResolutionStarted += (sender, args) => started++;
                loaded.ResolveStandardDependencies(LoadBehaviour.NotLoadedOnly);
                Assert.Equal(1, started);
            }
        }

        [Fact]
        public void XmlReporter_WritesEachServerOfTheEngine()
        {
            using (var engine = new DependencyViewerEngine())
            {
                engine.Network.CreateAndAddServer(KnownConnection("alpha", "Sales"));
                // GetTempFileName creates an empty file, and Report writes the report to that
                // path.
                string file = Path.GetTempFileName();
                new XmlReporter().Report(engine, file);

                var report = new XmlDocument();
                report.Load(file);
                // Load reads the whole report into memory, so the file can be deleted before the
                // assertions run.
                File.Delete(file);
                // The XPath picks a child of the root element whose Name child has the text
                // 'alpha', which is the element written for that server.
                XmlNode server = report.DocumentElement.SelectSingleNode("*[Name='alpha']");
                Assert.NotNull(server);
                // The "2016" comes from the Sql2016 version in KnownConnection, so the server's
                // element is expected to include its version.
                Assert.Contains("2016", server.InnerText);
            }
        }

        [Fact]
        public void Dependencies_AViewOverATableDependsOnTheTable_StandardAndParsedMerged()
        {
            // The model a registration reads: a view (id 2) whose catalog row references a table (id 1).
            var model = new Model.Database();
            // The SysobjectID values are the ids that AddExpressionDependency links. View 2 refers
            // to table 1, and the name array lists "Orders" and then "dbo", with null for the
            // parts not given.
            model.Tables.Add(new Model.Table(model, "dbo", "Orders") { SysobjectID = 1 });
            model.Views.Add(new Model.View(model, "dbo", "OrderList") { SysobjectID = 2 });
            model.AddExpressionDependency(2, 1, new[] { "Orders", "dbo", null, null });
            ConnectionProperties conn = KnownConnection("alpha", "DependencyDirection");
            // The model is registered under conn before any engine exists, so it is already in the
            // cache when the engine loads objects for that connection.
            SqlCompareDatabaseCache.GetInstance().GetDatabaseFor(conn).SetDatabase(model);

            using (var engine = new DependencyViewerEngine())
            {
                IServer server = engine.Network.CreateAndAddServer(conn);
                // The database is attached in both directions: SetServer points it at the server,
                // and AddDatabase lists it under that server.
                var database = new DefaultDatabase(engine, conn, TriState.False);
                database.SetServer(server);
                server.Databases.AddDatabase(database);
                // Objects are loaded first so that the standard and parsed resolution steps have
                // objects to link.
                engine.LoadObjects(LoadBehaviour.NotLoadedOnly);
                engine.ResolveStandardDependencies(LoadBehaviour.NotLoadedOnly);
                engine.ResolveParsedDependencies(LoadBehaviour.NotLoadedOnly);

                var objects = engine.GetDatabaseObjects().Cast<IDatabaseObjectWrapper>().ToList();
                // The view is found both through its catalog row and through its parsed text, yet
                // only one dependency is expected, so the two results are merged into a single
                // edge.
                IDependency dependency = Assert.Single(objects.Single(o => o.ShortName == "OrderList").OutgoingDependencies.Cast<IDependency>());
                Assert.Equal("Orders", dependency.Target.ShortName);
                // The dependency points from the view to the table, so the table has no outgoing
                // dependencies.
                Assert.Empty(objects.Single(o => o.ShortName == "Orders").OutgoingDependencies);
            }
        }

        [Fact]
        public void Engine_UnreachableServerEndsInTheConnectionError()
        {
            using (var engine = new DependencyViewerEngine())
            {
                var conn = new ConnectionProperties("127.0.0.1,1", "Sales", "sa", "x");
                Assert.Throws<SqlException>(() => engine.Network.CreateAndAddServer(conn));
                // The failed connection leaves no partly added server in the network.
                Assert.Empty(engine.Network.Servers.Cast<IServer>());
            }
        }
    }
}
