// Stand-in for the robot controller's RAPID domain (DRAVEVIO.Robotics.Controllers.RapidDomain and
// DRAVEVIO.Robotics.Dcl.Rapid): tasks, modules, record types and data with their values live in the
// plain text file RAPID.txt of the controller folder (IV_CONTROLLER_DIR), read afresh at each use.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using DRAVEVIO.Robotics.Controllers.RapidDomain;
using DRAVEVIO.Robotics.Dcl;
using DRAVEVIO.Robotics.Dcl.Rapid;

namespace DRAVEVIO.Robotics.Controllers.RapidDomain
{
    /// <summary>
    /// Every lookup reparses RAPID.txt through RapidProgram.Load: Rapid builds Task and RapidData
    /// objects from a fresh parse, and the Value getter of RapidData parses again and rebuilds the
    /// value with TaskDecl.MakeValue, which splits a record's "[...]" text into its top-level parts
    /// and recurses by component type, while a num, bool or string stays as its trimmed text.
    /// ValueChanged works by polling: the first handler stores the file's write time, length and
    /// current value text and starts a 200 ms timer. A tick rereads the value only when that stamp
    /// has changed, and raises the event only when the value text differs. Removing the last
    /// handler, or calling Dispose, stops the timer. The static GetSymbolProperties and
    /// GetRecordComponents methods find the folder by controller id and the type by its Url.
    /// Nothing in this code writes RAPID.txt.
    /// </summary>
    public interface IRapidData
    {
    }

    /// <summary>A record value; its components follow the record's declaration order.</summary>
    public class UserDefined : IRapidData
    {
        internal UserDefined(IRapidData[] components)
        {
            Components = components;
        }

        public IRapidData[] Components { get; }

        public override string ToString() => "[" + string.Join(",", Components.Select(c => c.ToString())) + "]";
    }

    /// <summary>A num, bool or string value, kept as its RAPID text.</summary>
    internal class AtomicValue : IRapidData
    {
        private readonly string _text;

        internal AtomicValue(string text)
        {
            _text = text;
        }

        public override string ToString() => _text;
    }

    public class DataValueChangedEventArgs : EventArgs
    {
    }

    public delegate void DataValueChangedEventHandler(object sender, DataValueChangedEventArgs e);

    public enum SymbolTypes
    {
        None = 0,
        Data = 1
    }

    public class RapidSymbolSearchProperties
    {
        public SymbolTypes SymbolType { get; set; }

        public static RapidSymbolSearchProperties CreateDefault() => new RapidSymbolSearchProperties();
    }

    /// <summary>A data declaration or a data type.</summary>
    public class RapidSymbol : IDisposable
    {
        internal RapidSymbol(string[] scope, string nameOfDataType, string[] scopeOfDataType)
        {
            Scope = scope;
            NameOfDataType = nameOfDataType;
            UrlOfDataType = "RAPID/" + string.Join("/", scopeOfDataType);
        }

        public string Name => Scope[Scope.Length - 1];

        /// <summary>{task, module, name} for a declaration in a module; {name} for a built-in type.</summary>
        public string[] Scope { get; }

        public string Url => "RAPID/" + string.Join("/", Scope);

        public string NameOfDataType { get; }

        public string UrlOfDataType { get; }

        public void Dispose()
        {
        }
    }

    public class Rapid
    {
        private readonly string _folder;

        internal Rapid(string folder)
        {
            _folder = folder;
        }

        public Task[] GetTasks() => RapidProgram.Load(_folder).Tasks.Select(t => new Task(t)).ToArray();

        public Task GetTask(string name) => new Task(RapidProgram.Load(_folder).FindTask(name));

        public RapidData GetRapidData(params string[] path)
        {
            var program = RapidProgram.Load(_folder);
            return new RapidData(_folder, program.Find(path), program);
        }
    }

    public class Task : IDisposable
    {
        private readonly RapidProgram.TaskDecl _task;

        internal Task(RapidProgram.TaskDecl task)
        {
            _task = task;
        }

        public string Name => _task.Name;

        public Module[] GetModules() => _task.Modules.Select(m => new Module(m.Name)).ToArray();

        /// <summary>The task's data symbols, of type dataType and named name when these are not empty.</summary>
        public RapidSymbol[] SearchRapidSymbol(RapidSymbolSearchProperties properties, string dataType, string name)
        {
            if ((properties.SymbolType & SymbolTypes.Data) == 0)
            {
                return new RapidSymbol[0];
            }
            return _task.Modules.SelectMany(m => m.Data)
                .Where(d => (string.IsNullOrEmpty(dataType) || d.Type == dataType) && (string.IsNullOrEmpty(name) || d.Name == name))
                .Select(d => new RapidSymbol(d.Scope, d.Type, _task.TypeScope(d.Type)))
                .ToArray();
        }

        public void Dispose()
        {
        }
    }

    public class Module : IDisposable
    {
        internal Module(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public void Dispose()
        {
        }
    }

    /// <summary>One datum; Value is read from the file at each get, ValueChanged watches the file.</summary>
    public class RapidData : IDisposable
    {
        private const int PollMilliseconds = 200;
        private readonly string _folder;
        private readonly object _sync = new object();
        private readonly object _polling = new object();
        private DataValueChangedEventHandler _valueChanged;
        private Timer _timer;
        private string _lastValue;
        private DateTime _lastWrite;
        private long _lastLength;

        internal RapidData(string folder, RapidProgram.DataDecl data, RapidProgram program)
        {
            _folder = folder;
            TaskName = data.Scope[0];
            ModuleName = data.Scope[1];
            Name = data.Scope[2];
            NameOfDataType = data.Type;
            var typeScope = program.FindTask(TaskName).TypeScope(data.Type);
            IsBuiltIn = typeScope.Length == 1;
            DataType = new RapidSymbol(typeScope, data.Type, typeScope);
        }

        public string TaskName { get; }

        public string ModuleName { get; }

        public string Name { get; }

        public string NameOfDataType { get; }

        public string RapidType => NameOfDataType;

        /// <summary>False for a record type declared in RAPID.txt.</summary>
        public bool IsBuiltIn { get; }

        /// <summary>The symbol of this datum's type (Url RAPID/&lt;task&gt;/&lt;module&gt;/&lt;record&gt; or RAPID/&lt;num|bool|string&gt;).</summary>
        public RapidSymbol DataType { get; }

        public IRapidData Value
        {
            get
            {
                var program = RapidProgram.Load(_folder);
                return program.FindTask(TaskName).MakeValue(NameOfDataType, program.Find(TaskName, ModuleName, Name).Value);
            }
        }

        /// <summary>Raised on a worker thread when this datum's value changes in RAPID.txt.</summary>
        public event DataValueChangedEventHandler ValueChanged
        {
            add
            {
                lock (_sync)
                {
                    if (_valueChanged == null)
                    {
                        Stamp(out _lastWrite, out _lastLength);
                        _lastValue = Value.ToString();
                        _timer = new Timer(Poll, null, PollMilliseconds, PollMilliseconds);
                    }
                    _valueChanged += value;
                }
            }
            remove
            {
                lock (_sync)
                {
                    _valueChanged -= value;
                    if (_valueChanged == null)
                    {
                        StopWatching();
                    }
                }
            }
        }

        /// <summary>Record type or not, from a type symbol's Url.</summary>
        public static RobSymbolDynamic GetSymbolProperties(Guid controllerId, string symbolUrl)
        {
            var type = RapidProgram.Load(ControllerDir.Get(controllerId)).FindType(symbolUrl);
            return new RobSymbolDynamic(type.Name, type.Components == null ? SymbolType.ATOMIC : SymbolType.RECORD);
        }

        /// <summary>The record's components, last-declared first.</summary>
        public static RobSymbolDynamic[] GetRecordComponents(Guid controllerId, string symbolUrl)
        {
            var program = RapidProgram.Load(ControllerDir.Get(controllerId));
            var record = program.FindType(symbolUrl);
            if (record.Components == null)
            {
                throw new GeneralException("Not a record type: " + symbolUrl);
            }
            var task = program.FindTask(record.Scope[0]);
            return Enumerable.Reverse(record.Components)
                .Select(c => new RobSymbolDynamic(c[1], task.TypeScope(c[0]).Length == 1 ? SymbolType.ATOMIC : SymbolType.RECORD))
                .ToArray();
        }

        public void Dispose()
        {
            lock (_sync)
            {
                _valueChanged = null;
                StopWatching();
            }
        }

        private void StopWatching()
        {
            _timer?.Dispose();
            _timer = null;
        }

        private void Stamp(out DateTime write, out long length)
        {
            var file = new FileInfo(RapidProgram.FileOf(_folder));
            write = file.LastWriteTimeUtc;
            length = file.Length;
        }

        private void Poll(object state)
        {
            if (!Monitor.TryEnter(_polling))
            {
                return;
            }
            try
            {
                Stamp(out DateTime write, out long length);
                if (write == _lastWrite && length == _lastLength)
                {
                    return;
                }
                string value = Value.ToString();
                _lastWrite = write;
                _lastLength = length;
                if (value != _lastValue)
                {
                    _lastValue = value;
                    _valueChanged?.Invoke(this, new DataValueChangedEventArgs());
                }
            }
            catch (Exception ex)
            {
                // A file caught mid-write is read again at the next poll.
                NetTrace.Write("RapidData " + Name + ": " + ex.Message);
            }
            finally
            {
                Monitor.Exit(_polling);
            }
        }
    }

    /// <summary>
    /// RAPID.txt: '!' lines are comments; TASK name ... ENDTASK holds MODULE name ... ENDMODULE, which
    /// holds RECORD name / "type component;" lines / ENDRECORD and "VAR|PERS|CONST type name := value;".
    /// </summary>
    internal sealed class RapidProgram
    {
        private static readonly string[] BuiltInTypes = { "num", "bool", "string" };
        private static readonly Regex Declaration = new Regex("^(VAR|PERS|CONST)\\s+(\\w+)\\s+(\\w+)\\s*:=\\s*(.+);$");
        private static readonly Regex Component = new Regex("^(\\w+)\\s+(\\w+)\\s*;$");

        internal List<TaskDecl> Tasks { get; } = new List<TaskDecl>();

        internal static string FileOf(string folder) => Path.Combine(folder, "RAPID.txt");

        internal static RapidProgram Load(string folder)
        {
            var program = new RapidProgram();
            TaskDecl task = null;
            ModuleDecl module = null;
            TypeDecl record = null;
            string file = FileOf(folder);
            foreach (string line in File.ReadAllLines(file))
            {
                string text = line.Trim();
                string[] words = text.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                Match match;
                if (text.Length == 0 || text.StartsWith("!"))
                {
                    continue;
                }
                else if (words[0] == "TASK" && words.Length == 2 && task == null)
                {
                    task = new TaskDecl { Name = words[1] };
                    program.Tasks.Add(task);
                }
                else if (text == "ENDTASK" && task != null && module == null)
                {
                    task = null;
                }
                else if (words[0] == "MODULE" && words.Length == 2 && task != null && module == null)
                {
                    module = new ModuleDecl { Name = words[1] };
                    task.Modules.Add(module);
                }
                else if (text == "ENDMODULE" && module != null && record == null)
                {
                    module = null;
                }
                else if (words[0] == "RECORD" && words.Length == 2 && module != null && record == null)
                {
                    record = new TypeDecl { Name = words[1], Scope = new[] { task.Name, module.Name, words[1] }, Components = new List<string[]>() };
                    module.Records.Add(record);
                }
                else if (text == "ENDRECORD" && record != null)
                {
                    record = null;
                }
                else if (record != null && (match = Component.Match(text)).Success)
                {
                    record.Components.Add(new[] { match.Groups[1].Value, match.Groups[2].Value });
                }
                else if (module != null && record == null && (match = Declaration.Match(text)).Success)
                {
                    module.Data.Add(new DataDecl
                    {
                        Type = match.Groups[2].Value,
                        Scope = new[] { task.Name, module.Name, match.Groups[3].Value },
                        Value = match.Groups[4].Value.Trim()
                    });
                }
                else
                {
                    throw new GeneralException("Unreadable line in " + file + ": " + line);
                }
            }
            return program;
        }

        internal TaskDecl FindTask(string name) =>
            Tasks.FirstOrDefault(t => t.Name == name) ?? throw new GeneralException("No RAPID task " + name);

        /// <summary>The datum at {task, module, name}.</summary>
        internal DataDecl Find(params string[] scope)
        {
            var data = scope.Length != 3 ? null : FindTask(scope[0]).Modules.Where(m => m.Name == scope[1])
                .SelectMany(m => m.Data).FirstOrDefault(d => d.Name == scope[2]);
            return data ?? throw new GeneralException("No RAPID data " + string.Join("/", scope));
        }

        /// <summary>The type at RAPID/&lt;task&gt;/&lt;module&gt;/&lt;record&gt; or RAPID/&lt;built-in&gt;.</summary>
        internal TypeDecl FindType(string url)
        {
            string[] scope = url.StartsWith("RAPID/") ? url.Substring(6).Split('/') : new string[0];
            if (scope.Length == 1 && BuiltInTypes.Contains(scope[0]))
            {
                return new TypeDecl { Name = scope[0], Scope = scope };
            }
            var record = scope.Length != 3 ? null : FindTask(scope[0]).Modules.Where(m => m.Name == scope[1])
                .SelectMany(m => m.Records).FirstOrDefault(r => r.Name == scope[2]);
            return record ?? throw new GeneralException("No RAPID data type " + url);
        }

        internal sealed class TaskDecl
        {
            internal string Name;
            internal List<ModuleDecl> Modules = new List<ModuleDecl>();

            internal TypeDecl FindRecord(string type) => Modules.SelectMany(m => m.Records).FirstOrDefault(r => r.Name == type);

            /// <summary>{task, module, record} of a record type of this task, {type} for a built-in type.</summary>
            internal string[] TypeScope(string type)
            {
                if (BuiltInTypes.Contains(type))
                {
                    return new[] { type };
                }
                return FindRecord(type)?.Scope ?? throw new GeneralException("Unknown RAPID data type " + type + " in task " + Name);
            }

            /// <summary>The value of RAPID text of this type; a record's text is [c1,c2,...].</summary>
            internal IRapidData MakeValue(string type, string text)
            {
                var record = FindRecord(type);
                if (record == null)
                {
                    return new AtomicValue(text.Trim());
                }
                var parts = SplitRecord(text.Trim());
                if (parts.Count != record.Components.Count)
                {
                    throw new GeneralException("Value " + text + " does not match record " + type);
                }
                return new UserDefined(record.Components.Select((c, i) => MakeValue(c[0], parts[i])).ToArray());
            }

            /// <summary>The top-level components of "[a,[b,c],"d,e"]".</summary>
            private static List<string> SplitRecord(string text)
            {
                if (!text.StartsWith("[") || !text.EndsWith("]"))
                {
                    throw new GeneralException("Not a record value: " + text);
                }
                var parts = new List<string>();
                int depth = 0, start = 1;
                bool quoted = false;
                for (int i = 1; i < text.Length - 1; i++)
                {
                    char c = text[i];
                    if (c == '"')
                    {
                        quoted = !quoted;
                    }
                    else if (!quoted && (c == '[' || c == ']'))
                    {
                        depth += c == '[' ? 1 : -1;
                    }
                    else if (!quoted && depth == 0 && c == ',')
                    {
                        parts.Add(text.Substring(start, i - start));
                        start = i + 1;
                    }
                }
                parts.Add(text.Substring(start, text.Length - 1 - start));
                return parts;
            }
        }

        internal sealed class ModuleDecl
        {
            internal string Name;
            internal List<TypeDecl> Records = new List<TypeDecl>();
            internal List<DataDecl> Data = new List<DataDecl>();
        }

        /// <summary>A data type; Components ({type, name} in declaration order) is null for a built-in type.</summary>
        internal sealed class TypeDecl
        {
            internal string Name;
            internal string[] Scope;
            internal List<string[]> Components;
        }

        internal sealed class DataDecl
        {
            internal string Type;
            internal string[] Scope;
            internal string Value;

            internal string Name => Scope[2];
        }
    }
}

namespace DRAVEVIO.Robotics.Dcl.Rapid
{
    public enum SymbolType
    {
        ATOMIC,
        RECORD
    }

    public class RobSymbolDynamic
    {
        internal RobSymbolDynamic(string name, SymbolType type)
        {
            Name = name;
            Type = type;
        }

        public string Name { get; }

        public SymbolType Type { get; }
    }
}
