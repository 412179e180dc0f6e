/*
 * Builds the demo entity definition from the database images and has the generator's UserInterface
 * write C# business classes and the collection provider. The output is compiled in memory with
 * CodeDOM and the compiled types are checked by reflection. The definition file and class
 * directory come from configuration and are shared, so each test first regenerates the definition.
 * The tests also check that generation errors surface as exceptions and that custom code regions
 * survive regeneration.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.CSharp;
using RenlaRa.BusinessLayer;
using RenlaRa.EntityDefinition;
using RenlaRa.EntityDefinitionGenerator;
using Xunit;

namespace RenlaRa.Tests
{
    /// <summary>
    /// Business classes and the collection provider from the demo schema's entity definition.
    /// </summary>
    public class ClassGenerationTests
    {
        /// <summary>
        /// The configured path may be relative; GetFullPath resolves it against the current
        /// directory.
        /// </summary>
        private static string ClassesDir
        {
            get { return Path.GetFullPath(System.Configuration.ConfigurationManager.AppSettings["ClassesDirectoryPath"]); }
        }

        private static void GenerateDefinition()
        {
            // Deletes any earlier definition so generation starts from the five tables selected
            // below.
            File.Delete(RenlaRa.EntityDefinition.Configurations.Provider.EntityDefinitionPath);
            DataSet ds = GeneratorJobsTests.LoadImages();
            foreach (string table in new[] { "customer", "orders", "order_line", "Tokens", "vw_orders" })
                Entity.SelectTableForEntity(ds.Tables[table], true);
            GeneratorJobsTests.Generate(ds, false);
        }

        /// <summary>
        /// References are taken from the assemblies that hold these types, plus System and
        /// System.Xml. Warnings are allowed, but any error fails the test with its text.
        /// </summary>
        private static Assembly Compile(params string[] files)
        {
            CompilerParameters parameters = new CompilerParameters();
            parameters.GenerateInMemory = true;
            foreach (Type type in new[] { typeof(DataSet), typeof(BusinessObject), typeof(RenlaRa.DataAccessLayer.DataAccessor), typeof(RenlaRa.Common.FreeHash) })
                parameters.ReferencedAssemblies.Add(type.Assembly.Location);
            parameters.ReferencedAssemblies.Add("System.dll");
            parameters.ReferencedAssemblies.Add("System.Xml.dll");
            CompilerResults results = new CSharpCodeProvider().CompileAssemblyFromFile(parameters, files);
            foreach (CompilerError error in results.Errors)
                Assert.True(error.IsWarning, error.ToString());
            return results.CompiledAssembly;
        }

        [Fact]
        public void GenerateClasses_WritesOneFilePerEntity_ThatCompilesAndDescribesTheTable()
        {
            GenerateDefinition();
            if (Directory.Exists(ClassesDir))
                Directory.Delete(ClassesDir, true);

            UserInterface.CreateClasses();

            string[] files = Directory.GetFiles(ClassesDir, "*.cs");
            // The view vw_orders gets no file of its own; it becomes the view that the orders
            // collection reads through.
            Assert.Equal(new[] { "Customer.cs", "OrderLine.cs", "Orders.cs", "Tokens.cs" }, files.Select(Path.GetFileName).OrderBy(name => name, StringComparer.Ordinal));
            Assembly assembly = Compile(files);

            // The generated types exist only in the compiled assembly, so NewCollection is read by
            // reflection.
            BusinessObjectCollection orders = (BusinessObjectCollection)assembly.GetType("RenlaRa.Demo.Entities.OrdersCollection").GetProperty("NewCollection").GetValue(null, null);
            Assert.Equal("vw_orders", orders.View_Name);
            Assert.Equal("order_line", orders.ChildRelations["order_line"].ReferencedTable);
            Assert.Equal(new[] { "CustomerId" }, orders.ParentRelations["customer"].NativeFields);
            DataTable dt = orders.GetDataTable();
            Assert.Equal("OrderId", dt.PrimaryKey[0].ColumnName);
            Assert.Equal(typeof(decimal), dt.Columns["Total"].DataType);

            BusinessObjectCollection customers = (BusinessObjectCollection)assembly.GetType("RenlaRa.Demo.Entities.CustomerCollection").GetProperty("NewCollection").GetValue(null, null);
            // The AutoIncrement flag of the customer key survives into the generated table.
            Assert.True(customers.GetDataTable().Columns["CustomerId"].AutoIncrement);
        }

        [Fact]
        public void CreateXtraCode_WritesTheCollectionProvider_ThatMapsEntitiesToTheirCollections()
        {
            GenerateDefinition();
            UserInterface.CreateClasses();
            UserInterface.CreateXtraCodeClass();

            string[] files = Directory.GetFiles(ClassesDir, "*.cs");
            Array.Resize(ref files, files.Length + 1);
            // CreateXtraCodeClass writes CollectionProvider.cs in the current directory. It is
            // compiled together with the classes because it refers to their collection types.
            files[files.Length - 1] = Path.GetFullPath("CollectionProvider.cs");
            Assembly assembly = Compile(files);

            MethodInfo getBOTypes = assembly.GetType("RenlaRa.Demo.CollectionProvider").GetMethod("GetBOTypes");
            // GetBOTypes is static, so a delegate can be bound to it directly.
            BOTypesRequiredDelegate provider = (BOTypesRequiredDelegate)Delegate.CreateDelegate(typeof(BOTypesRequiredDelegate), getBOTypes);
            Hashtable types = provider();
            // There is one entry per generated collection, keyed by entity name.
            Assert.Equal(4, types.Count);
            Assert.Equal(assembly.GetType("RenlaRa.Demo.Entities.OrderLineCollection"), types["order_line"]);
        }

        [Fact]
        public void GenerationFailures_AreReported_NotTakenForDone()
        {
            // A truncated XML definition makes CreateClasses throw with an XmlException inside.
            File.WriteAllText(RenlaRa.EntityDefinition.Configurations.Provider.EntityDefinitionPath, "<entities>");
            Assert.IsType<System.Xml.XmlException>(Assert.ThrowsAny<Exception>(() => UserInterface.CreateClasses()).InnerException);

            GenerateDefinition();
            UserInterface.CreateClasses();
            string file = Path.Combine(ClassesDir, "Tokens.cs");
            // A third Custom Code region makes the next CreateClasses throw. Moving the stylesheet
            // away makes CreateXtraCodeClass throw.
            File.AppendAllText(file, "#region Custom Code\n// a third region\n#endregion Custom Code\n");
            string stylesheet = Path.GetFullPath(RenlaRa.EntityDefinitionGenerator.Configurations.Provider.XtraCodeStyleSheetPath);
            try
            {
                Assert.ThrowsAny<Exception>(() => UserInterface.CreateClasses());
                File.Move(stylesheet, stylesheet + ".away");
                Assert.ThrowsAny<Exception>(() => UserInterface.CreateXtraCodeClass());
            }
            finally
            {
                // Removing the altered file and restoring the stylesheet run even when an
                // assertion fails, so the following tests start clean.
                File.Delete(file);
                if (File.Exists(stylesheet + ".away"))
                    File.Move(stylesheet + ".away", stylesheet);
            }
        }

        [Fact]
        public void GeneratingAgain_KeepsTheCustomCodeOfBothRegions()
        {
            GenerateDefinition();
            UserInterface.CreateClasses();
            string file = Path.Combine(ClassesDir, "Tokens.cs");
            string text = File.ReadAllText(file);
            int first = text.IndexOf("#region Custom Code");
            int second = text.IndexOf("#region Custom Code", first + 1);
            // The second region's line is filled first, being later in the text, so the first
            // region's offset, taken from the original text, is still right.
            text = text.Insert(text.IndexOf('\n', second) + 1, "        public int CollectionExtra;\n")
                       .Insert(text.IndexOf('\n', first) + 1, "        public int ObjectExtra;\n");
            File.WriteAllText(file, text);

            UserInterface.CreateClasses();
            string again = File.ReadAllText(file);
            // Generating twice more must give the same file, so kept code does not pile up. The
            // object region comes before class TokensCollection and the collection region after
            // it.
            UserInterface.CreateClasses();

            Assert.Equal(again, File.ReadAllText(file));
            Assert.Contains("        #region Custom Code\n        public int ObjectExtra;\n        #endregion Custom Code", again);
            Assert.True(again.IndexOf("ObjectExtra") < again.IndexOf("class TokensCollection"));
            Assert.True(again.IndexOf("CollectionExtra") > again.IndexOf("class TokensCollection"));
        }
    }
}
