/*
 * Builds a model of one server and one database from the command-line arguments, then reports it
 * three ways: a console listing, an XML report and a saved model file. Setup runs in sequence: add
 * the server, add the database, load objects, then resolve standard dependencies and then parsed
 * ones, each with NotLoadedOnly. The using block disposes the engine on every exit after the
 * argument check.
 */
using System;
using System.Data.SqlClient;
using System.IO;
using ZalriLio.DependencyViewer.Engine;
using ZalriLio.DependencyViewer.Engine.Reporting;

namespace DependencyViewerExample
{
    /// <summary>
    /// Adds one database to a dependency viewer engine, loads its objects, resolves their
    /// dependencies, prints each object with what it depends on, then writes the XML report and
    /// saves the model beside it. Usage: DependencyViewer SERVER DATABASE [USER PASSWORD]
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            // Any other argument count, three for example, prints the usage and returns 2.
            if (args.Length != 2 && args.Length != 4)
            {
                Console.Error.WriteLine("Usage: DependencyViewer SERVER DATABASE [USER PASSWORD]");
                return 2;
            }

            // With four arguments, the user and password go to ConnectionProperties. With two, the
            // two-argument constructor is used.
            ConnectionProperties conn = args.Length == 4
                ? new ConnectionProperties(args[0], args[1], args[2], args[3])
                : new ConnectionProperties(args[0], args[1]);
            using (DependencyViewerEngine engine = new DependencyViewerEngine())
            {
                try
                {
                    IServer server = engine.Network.CreateAndAddServer(conn);
                    server.CreateAndAddDatabase(conn);
                    engine.LoadObjects(LoadBehaviour.NotLoadedOnly);
                    engine.ResolveStandardDependencies(LoadBehaviour.NotLoadedOnly);
                    engine.ResolveParsedDependencies(LoadBehaviour.NotLoadedOnly);
                }
                catch (Exception e) when (e is SqlException || e is DependencyViewerEngineException)
                {
                    // Only the two filtered exception types land here; any other exception
                    // propagates. The engine's collected messages are printed before the error
                    // itself, and the exit code is 1.
                    foreach (Message message in engine.Messages)
                        Console.Error.WriteLine(message.ShortText);
                    Console.Error.WriteLine("Cannot connect to {0}: {1}", conn.Server, e.Message);
                    return 1;
                }

                foreach (IDatabaseObjectWrapper obj in engine.GetDatabaseObjects())
                {
                    Console.WriteLine("{0} ({1})", obj.ServerQualifiedName, obj.ObjectTypeString);
                    // If a dependency has a null Target, its TargetName is printed instead of a
                    // server-qualified name.
                    foreach (IDependency dependency in obj.OutgoingDependencies)
                        Console.WriteLine("    depends on {0}", dependency.Target == null ? dependency.TargetName.ToString() : dependency.Target.ServerQualifiedName);
                }

                // Both files go to the temp folder under fixed names. File.Create replaces any
                // model file left by an earlier run.
                string report = Path.Combine(Path.GetTempPath(), "dependencies.xml");
                new XmlReporter { IncludeOnlySelected = false }.Report(engine, report);
                string model = Path.Combine(Path.GetTempPath(), "dependencies.dvm");
                using (FileStream output = File.Create(model))
                    engine.Save(output);
                Console.WriteLine("Report: " + report);
                Console.WriteLine("Model: " + model);
                return 0;
            }
        }
    }
}
