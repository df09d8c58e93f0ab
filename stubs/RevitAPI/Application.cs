// Stand-in for Revit's application, shared parameters and parameter bindings
// (Autodesk.Revit.ApplicationServices, Autodesk.Revit.DB, Autodesk.Revit.Creation). The shared parameter
// file is a plain text file of its own form: a line "GROUP<tab>name" per group and
// "PARAM<tab>group<tab>name<tab>type" per definition. Revit itself cannot run here.
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;

namespace Autodesk.Revit.ApplicationServices
{
    public class Application
    {
        /// <summary>The journal of the document that the add-in is working on.</summary>
        internal List<string> Journal = new List<string>();
        public string SharedParametersFilename { get; set; } = "";
        public Creation.Application Create { get; } = new Creation.Application();

        /// <summary>Null until SharedParametersFilename names an existing file.</summary>
        public DefinitionFile OpenSharedParameterFile() =>
            File.Exists(SharedParametersFilename) ? new DefinitionFile(SharedParametersFilename, Journal) : null;
    }
}

namespace Autodesk.Revit.Creation
{
    using Autodesk.Revit.DB;

    public class Application
    {
        public CategorySet NewCategorySet() => new CategorySet();
        public InstanceBinding NewInstanceBinding(CategorySet categorySet) => new InstanceBinding(categorySet);
    }
}

namespace Autodesk.Revit.DB
{
    public enum ParameterType { Text }

    public class DefinitionFile
    {
        internal readonly string Path;
        internal readonly List<string> Journal;
        internal DefinitionFile(string path, List<string> journal)
        {
            Path = path;
            Journal = journal;
            Groups = new DefinitionGroups(this);
            foreach (string[] f in File.ReadAllLines(path).Select(l => l.Split('\t')))
            {
                if (f[0] == "GROUP") Groups.Items.Add(new DefinitionGroup(this, f[1]));
                if (f[0] == "PARAM") Groups.get_Item(f[1]).Definitions.Items.Add(new ExternalDefinition(f[2]));
            }
        }
        public DefinitionGroups Groups { get; }
        internal void Write(string line, string journal)
        {
            File.AppendAllText(Path, line + "\n");
            Journal.Add(journal);
        }
    }

    public class DefinitionGroups : IEnumerable<DefinitionGroup>
    {
        readonly DefinitionFile file;
        internal readonly List<DefinitionGroup> Items = new List<DefinitionGroup>();
        internal DefinitionGroups(DefinitionFile file) { this.file = file; }
        public DefinitionGroup Create(string name)
        {
            var group = new DefinitionGroup(file, name);
            Items.Add(group);
            file.Write("GROUP\t" + name, $"new DefinitionGroup \"{name}\" in {file.Path}");
            return group;
        }
        public DefinitionGroup get_Item(string name) => Items.FirstOrDefault(g => g.Name == name);
        public IEnumerator<DefinitionGroup> GetEnumerator() => Items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class DefinitionGroup
    {
        internal DefinitionGroup(DefinitionFile file, string name) { Name = name; Definitions = new Definitions(file, this); }
        public string Name { get; }
        public Definitions Definitions { get; }
    }

    public class Definitions
    {
        readonly DefinitionFile file;
        readonly DefinitionGroup group;
        internal readonly List<Definition> Items = new List<Definition>();
        internal Definitions(DefinitionFile file, DefinitionGroup group) { this.file = file; this.group = group; }
        public Definition get_Item(string name) => Items.FirstOrDefault(d => d.Name == name);
        public Definition Create(ExternalDefinitionCreationOptions options)
        {
            // Each new definition here has only a name, unlike Revit, which gives every external
            // definition a GUID and writes it to the shared parameter file.
            var definition = new ExternalDefinition(options.Name);
            Items.Add(definition);
            // Description and UserModifiable are left out of the written line in this stub, unlike
            // Revit, whose shared parameter file keeps both for each parameter.
            file.Write($"PARAM\t{group.Name}\t{options.Name}\t{options.Type}",
                $"new ExternalDefinition \"{options.Name}\" ({options.Type}) in group \"{group.Name}\"");
            return definition;
        }
    }

    public class Definition
    {
        internal Definition(string name) { Name = name; }
        public string Name { get; }
    }

    public class ExternalDefinition : Definition
    {
        internal ExternalDefinition(string name) : base(name) { }
    }

    public class ExternalDefinitionCreationOptions
    {
        public ExternalDefinitionCreationOptions(string name, ParameterType type) { Name = name; Type = type; }
        internal string Name { get; }
        internal ParameterType Type { get; }
        public bool UserModifiable { get; set; }
        public string Description { get; set; }
    }

    public class CategorySet
    {
        internal readonly List<Category> Items = new List<Category>();
        public bool Insert(Category category)
        {
            if (Items.Contains(category)) return false;
            Items.Add(category);
            return true;
        }
    }

    public abstract class Binding { }

    public class InstanceBinding : Binding
    {
        internal readonly CategorySet Categories;
        internal InstanceBinding(CategorySet categories) { Categories = categories; }
    }

    /// <summary>The document's parameter bindings, by definition name.</summary>
    public class BindingMap
    {
        readonly Document doc;
        internal readonly Dictionary<string, Binding> Items = new Dictionary<string, Binding>();
        internal BindingMap(Document doc) { this.doc = doc; }
        /// <summary>False, and nothing changed, for a definition already bound.</summary>
        public bool Insert(Definition key, Binding item, BuiltInParameterGroup parameterGroup)
        {
            if (Items.ContainsKey(key.Name)) return false;
            Items.Add(key.Name, item);
            string cats = string.Join(", ", ((InstanceBinding)item).Categories.Items.Select(c => c.Name));
            doc.Log($"new InstanceBinding \"{key.Name}\" to [{cats}] in {parameterGroup}");
            return true;
        }
    }
}
