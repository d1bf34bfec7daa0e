/*
 * Models a JSON object as a map from names to entities and converts it to and from text.
 * TElJsonEntity sets the contract every node type shares. Read parses from a string between a
 * moving index and a last index, Write renders the node with optional line wrapping and
 * indentation, and Assign and Clone copy it. TElJsonObject keeps its members in one sorted string
 * list: each string is a name and its attached object is the child entity. Read builds children by
 * recursing into an array, object or plain value, chosen by the child's first character, and Write
 * recurses back out. Typed getters and setters work on that same list for scalar members.
 */
using SBConstants;
using SBPEM;
using SBSHA2;
using SBStrUtils;
using System;
using SBUtils;
using System.Runtime;
using System.Runtime.InteropServices;
using SBStringList;
namespace SBJSON
{
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    public abstract class TElJsonEntity : TSBDisposableBase
    {
        protected TElJsonEntity()
        {
        }

        /// <summary>
        /// Parses one entity starting at Index. Index is passed by reference, so on return it
        /// points just past the consumed text, and LastIndex bounds the scan. Parents chain their
        /// children this way, as TElJsonObject.Read does.
        /// </summary>
        protected internal abstract void Read(string Text, ref int Index, int LastIndex);

        /// <summary>
        /// Renders the entity as JSON text. When WrapLines is false no indentation is wanted, and
        /// TElJsonObject passes a zero char and zero counts in that case.
        /// </summary>
        protected internal abstract string Write(bool WrapLines, char IndentChar, byte CharsPerIndentLevel, ushort IndentLevel);

        public abstract void Assign(TElJsonEntity Source);

        public abstract TElJsonEntity Clone();
    }

    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    public class TElJsonObject : TElJsonEntity
    {
        /// <summary>
        /// Member storage: each string is a member name and its attached object is that member's
        /// TElJsonEntity value. Every lookup goes through IndexOf on this list, so a negative index
        /// means the name is absent.
        /// </summary>
        protected internal TElStringList FValues;

        protected internal int GetCount()
        {
            int Result;
            Result = FValues.Count;
            return Result;
        }

        /// <summary>
        /// Strict lookup used by the indexer getter and the strict typed getters. A missing name
        /// throws rather than returning null; GetValueIfExists is the non-throwing form.
        /// </summary>
        protected internal TElJsonEntity GetValue(string Name)
        {
            TElJsonEntity Result = default(TElJsonEntity);
            int Index;
            Index = FValues.IndexOf(Name);
            if (Index < 0)
                throw new EElJsonError(string.Format(@"Name ""{0}"" was not found", Name));
            Result = FValues.get_Objects(Index) as TElJsonEntity;
            return Result;
        }

        /// <summary>
        /// Backs the indexer setter. An existing name keeps its slot and only its attached entity
        /// reference is replaced; a new name is added to the list.
        /// </summary>
        protected internal void SetValue(string Name, TElJsonEntity AValue)
        {
            int Index;
            if ((Name == null ? 0 : Name.Length) == 0)
                throw new EElJsonError(@"Empty value name not allowed");
            if (AValue == null)
                throw new EElJsonError(@"Nil values not allowed");
            Index = FValues.IndexOf(Name);
            if (Index < 0)
                FValues.AddObject(Name, AValue);
            else
                FValues.set_Objects(Index, AValue);
            return;
        }

        /// <summary>
        /// If only whitespace remains up to LastIndex, the object stays empty and no error is
        /// raised. Any other first character must be an opening brace.
        /// </summary>
        protected internal override void Read(string Text, ref int Index, int LastIndex)
        {
            TElJsonEntity Value;
            string Name;
            if (!__Global.SkipWhitespaces(Text, ref Index, LastIndex))
                return;
            if (Text[Index] != '{')
                throw new EElJsonError(string.Format(@"""{0}"" expected but ""{1}"" found at position {2}", '{', Text[Index], Index));
            Index++;
            if (!__Global.SkipWhitespaces(Text, ref Index, LastIndex))
                throw new EElJsonError(@"Invalid JSON object format at position {0}");
            // Handles the empty object "{}" by consuming the closing brace and returning.
            if (Text[Index] == '}')
            {
                Index++;
                return;
            }
            // Each pass reads one name:value pair, then expects a comma to continue or a closing
            // brace to finish, so Index ends just past the '}'.
            while (true)
            {
                // Names must be non-empty quoted strings; an empty name stops the parse with an
                // error.
                Name = __Global.ExtractQuotedString(Text, ref Index, LastIndex);
                if ((Name == null ? 0 : Name.Length) == 0)
                    throw new EElJsonError(@"Empty value name not allowed");
                if (!__Global.SkipWhitespaces(Text, ref Index, LastIndex))
                    throw new EElJsonError(@"Invalid JSON object format at position {0}");
                if (Text[Index] != ':')
                    throw new EElJsonError(string.Format(@"""{0}"" expected but ""{1}"" found at position {2}", ':', Text[Index], Index));
                Index++;
                if (!__Global.SkipWhitespaces(Text, ref Index, LastIndex))
                    throw new EElJsonError(@"Invalid JSON object format at position {0}");
                // The first non-blank character picks the node type: '[' makes an array, '{' a
                // nested object, and anything else a scalar value that parses itself.
                switch (Text[Index])
                {
                    case '[':
                        Value = new TElJsonArray();
                        break;
                    case '{':
                        Value = new TElJsonObject();
                        break;
                    default:
                        Value = new TElJsonValue();
                        break;
                };
                // If the child fails to parse, it is freed before the exception propagates,
                // because it has not yet been handed to FValues. Members added on earlier passes
                // stay in the list.
                try
                {
                    Value.Read(Text, ref Index, LastIndex);
                    FValues.AddObject(Name, Value);
                }
                catch
                {
                    object Obj = Value;
                    SBUtils.__Global.FreeAndNil(ref Obj);
                    Value = (TElJsonEntity)Obj;
                    throw;
                };
                // After a member only ',' or '}' may follow; running out of text first is an
                // error.
                if (!__Global.SkipWhitespaces(Text, ref Index, LastIndex))
                    throw new EElJsonError(@"Invalid JSON object format at position {0}");
                switch (Text[Index])
                {
                    case ',':
                        Index++;
                        if (!__Global.SkipWhitespaces(Text, ref Index, LastIndex))
                            throw new EElJsonError(@"Invalid JSON object format at position {0}");
                        break;
                    case '}':
                        Index++;
                        return;
                    default:
                        throw new EElJsonError(string.Format(@"""{0}"" expected but ""{1}"" found at position {2}", @",}", Text[Index], Index));
                };
            }
        }

        /// <summary>
        /// Worked example with WrapLines true, IndentChar a space, CharsPerIndentLevel 2 and
        /// IndentLevel 0, for an object holding a:1. The output is '{' and CR LF, then two spaces,
        /// the quoted name, ':', a space and the text the value's Write returns, then CR LF and
        /// '}'. Wrapped output always ends lines with CR LF.
        /// </summary>
        protected internal override string Write(bool WrapLines, char IndentChar, byte CharsPerIndentLevel, ushort IndentLevel)
        {
            string Result = default(string);
            int I;
            int K2;
            TElJsonEntity Node;
            string NewLineIndent = default(string);
            if (WrapLines)
            {
                // The opening brace is indented to this object's level, and member names sit one
                // level deeper.
                NewLineIndent = __Global.StringOfChar(IndentChar, IndentLevel * CharsPerIndentLevel);
                Result = NewLineIndent + @"{" + "\r" + "\n";
                NewLineIndent = NewLineIndent + __Global.StringOfChar(IndentChar, CharsPerIndentLevel);
            }
            else
                Result = @"{";
            K2 = FValues.Count - 1;
            for (I = 0; I <= K2; I++)
            {
                Node = FValues.get_Objects(I) as TElJsonEntity;
                if (WrapLines)
                {
                    Result = Result + NewLineIndent + __Global.QuoteString(FValues[I]) + @":";
                    // Scalars stay on the key's line after a single space. Arrays and objects
                    // start on the next line; a nested object writes its own indentation before
                    // its brace.
                    if (!(Node is TElJsonValue))
                        Result = Result + "\r" + "\n";
                    else
                        Result = Result + " ";
                    // Children are written at IndentLevel + 2. With 2 chars per level, a nested
                    // object under a root at level 0 puts its brace at column 4, past its key line
                    // at column 2.
                    Result = Result + Node.Write(true, IndentChar, CharsPerIndentLevel, (ushort)(IndentLevel + 2));
                    // Only members before the last get a trailing comma.
                    if (I < K2)
                        Result = Result + @"," + "\r" + "\n";
                    else
                        Result = Result + "\r" + "\n";
                }
                else
                {
                    // Compact form: no spaces or line breaks are written, and the indent arguments
                    // are zeroed because no indentation is wanted.
                    Result = Result + __Global.QuoteString(FValues[I]) + @":" + Node.Write(false, new char(), 0, 0);
                    if (I < K2)
                        Result = Result + @",";
                };
            };
            // The closing brace returns to this object's own level, without the extra level given
            // to members.
            if (WrapLines)
                Result = Result + __Global.StringOfChar(IndentChar, IndentLevel * CharsPerIndentLevel) + @"}";
            else
                Result = Result + @"}";
            return Result;
        }

        /// <summary>
        /// Both constructors switch the list to sorted before any member is added. Write walks the
        /// list by index, so its output follows the list's order, which need not be the order in
        /// which members were read or added.
        /// </summary>
        public TElJsonObject()
        {
            FValues = new TElStringList();
            FValues.Sorted = true;
            return;
        }

        /// <summary>
        /// Copy constructor: the deep copy comes from Assign, and Clone relies on this constructor.
        /// </summary>
        public TElJsonObject(TElJsonObject Original)
        {
            FValues = new TElStringList();
            FValues.Sorted = true;
            Assign(Original);
        }

        public override void Destroy()
        {
            Clear();
            base.Destroy();
        }

        /// <summary>
        /// Deep copy. FValues.Assign brings over the names and the source's child references, then
        /// each reference is swapped for a clone, so the two objects share no children. A source
        /// that is not a TElJsonObject, including null, leaves this object unchanged.
        /// </summary>
        public override void Assign(TElJsonEntity Source)
        {
            if (Source is TElJsonObject)
            {
                this.Clear();
                FValues.Assign((Source as TElJsonObject).FValues);
                for (int I = 0; I < FValues.Count; I++)
                    FValues.set_Objects(I, (FValues.get_Objects(I) as TElJsonEntity).Clone());
            };
        }

        public override TElJsonEntity Clone()
        {
            TElJsonEntity Result = default(TElJsonEntity);
            Result = new TElJsonObject(this);
            return Result;
        }

        /// <summary>
        /// Removes all members; both Destroy and Assign call it first.
        /// </summary>
        public void Clear()
        {
            FValues.Clear();
        }

        /// <summary>
        /// The valid range is 0 to Count - 1; any other index throws before it reaches the list.
        /// </summary>
        public void Delete(int Index)
        {
            if ((Index < 0) | (Index >= FValues.Count))
                throw new EElJsonError(string.Format(@"Value index out of bounds: {0}", Index));
            FValues.RemoveAt(Index);
        }

        /// <summary>
        /// Returns null both when the name is absent and when the member exists but is not an
        /// array, so the result alone cannot tell these two cases apart.
        /// </summary>
        public TElJsonArray GetArrayIfExists(string Name)
        {
            TElJsonArray Result = default(TElJsonArray);
            int Index;
            Result = null;
            Index = FValues.IndexOf(Name);
            if (Index >= 0)
                if (FValues.get_Objects(Index) is TElJsonArray)
                    Result = FValues.get_Objects(Index) as TElJsonArray;
            return Result;
        }

        /// <summary>
        /// Strict form: an empty name, a missing name or a non-scalar member all throw, and the
        /// conversion itself is left to AsBoolean.
        /// </summary>
        public bool GetBooleanValue(string Name)
        {
            bool Result = default(bool);
            TElJsonEntity Node;
            if (SBStrUtils.__Global.StringIsEmpty(Name))
                throw new EElJsonError(@"Empty value name not allowed");
            Node = this.GetValue(Name);
            if (!(Node is TElJsonValue))
                throw new EElJsonError(@"Not expected type of the value");
            Result = (Node as TElJsonValue).AsBoolean;
            return Result;
        }

        /// <summary>
        /// Lenient form: a missing or non-scalar member yields Default. A stored boolean is read
        /// straight from FBoolean; any other scalar goes through AsBoolean, and an exception from
        /// that conversion is swallowed in favour of Default. An empty name still throws.
        /// </summary>
        public bool GetBooleanValue(string Name, bool Default)
        {
            bool Result = default(bool);
            TElJsonEntity Node;
            if (SBStrUtils.__Global.StringIsEmpty(Name))
                throw new EElJsonError(@"Empty value name not allowed");
            Node = this.GetValueIfExists(Name);
            if (Node == null ? true : !(Node is TElJsonValue))
                Result = Default;
            else
                if ((Node as TElJsonValue).IsBoolean)
                Result = (Node as TElJsonValue).FBoolean;
            else
                try
                {
                    Result = (Node as TElJsonValue).AsBoolean;
                }
                catch (Exception)
                {
                    Result = Default;
                };
            return Result;
        }

        /// <summary>
        /// Strict form: any scalar member is handed to AsNumber, which decides whether it can
        /// convert.
        /// </summary>
        public double GetDoubleValue(string Name)
        {
            double Result = 0.0;
            TElJsonEntity Node;
            if (SBStrUtils.__Global.StringIsEmpty(Name))
                throw new EElJsonError(@"Empty value name not allowed");
            Node = this.GetValue(Name);
            if (!(Node is TElJsonValue))
                throw new EElJsonError(@"Not expected type of the value");
            Result = (Node as TElJsonValue).AsNumber;
            return Result;
        }

        /// <summary>
        /// A stored number is read with AsNumber directly. Other scalars try the same conversion
        /// inside a catch, so a failed conversion yields Default instead of an exception.
        /// </summary>
        public double GetDoubleValue(string Name, double Default)
        {
            double Result = 0.0;
            TElJsonEntity Node;
            if (SBStrUtils.__Global.StringIsEmpty(Name))
                throw new EElJsonError(@"Empty value name not allowed");
            Node = this.GetValueIfExists(Name);
            if (Node == null ? true : !(Node is TElJsonValue))
                Result = Default;
            else
                if ((Node as TElJsonValue).IsNumber)
                Result = (Node as TElJsonValue).AsNumber;
            else
                try
                {
                    Result = (Node as TElJsonValue).AsNumber;
                }
                catch (Exception)
                {
                    Result = Default;
                };
            return Result;
        }

        public long GetIntegerValue(string Name)
        {
            long Result = 0;
            TElJsonEntity Node;
            if (SBStrUtils.__Global.StringIsEmpty(Name))
                throw new EElJsonError(@"Empty value name not allowed");
            Node = this.GetValue(Name);
            if (!(Node is TElJsonValue))
                throw new EElJsonError(@"Not expected type of the value");
            Result = (Node as TElJsonValue).AsInteger;
            return Result;
        }

        /// <summary>
        /// Same lenient pattern as GetDoubleValue but through AsInteger: numbers convert directly,
        /// and other scalars fall back to Default if the conversion throws.
        /// </summary>
        public long GetIntegerValue(string Name, long Default)
        {
            long Result = 0L;
            TElJsonEntity Node;
            if (SBStrUtils.__Global.StringIsEmpty(Name))
                throw new EElJsonError(@"Empty value name not allowed");
            Node = this.GetValueIfExists(Name);
            if (Node == null ? true : !(Node is TElJsonValue))
                Result = Default;
            else
                if ((Node as TElJsonValue).IsNumber)
                Result = (Node as TElJsonValue).AsInteger;
            else
                try
                {
                    Result = (Node as TElJsonValue).AsInteger;
                }
                catch (Exception)
                {
                    Result = Default;
                };
            return Result;
        }

        /// <summary>
        /// Returns null both when the name is absent and when the member is not an object.
        /// </summary>
        public TElJsonObject GetObjectIfExists(string Name)
        {
            TElJsonObject Result = default(TElJsonObject);
            int Index;
            Result = null;
            Index = FValues.IndexOf(Name);
            if (Index >= 0)
                if (FValues.get_Objects(Index) is TElJsonObject)
                    Result = FValues.get_Objects(Index) as TElJsonObject;
            return Result;
        }

        /// <summary>
        /// Unlike the boolean, number and integer getters, this strict form requires the value to
        /// be stored as a string and throws otherwise, rather than converting it.
        /// </summary>
        public string GetStringValue(string Name)
        {
            string Result = default(string);
            TElJsonEntity Node;
            if (SBStrUtils.__Global.StringIsEmpty(Name))
                throw new EElJsonError(@"Empty value name not allowed");
            Node = this.GetValue(Name);
            if ((Node is TElJsonValue ? !(Node as TElJsonValue).IsString : true))
                throw new EElJsonError(@"Not expected type of the value");
            Result = (Node as TElJsonValue).AsString;
            return Result;
        }

        /// <summary>
        /// This lenient getter makes no empty-name check, unlike the others. A missing or
        /// non-scalar member, or a JSON null, gives Default; any other scalar is converted by
        /// AsString with no catch around it.
        /// </summary>
        public string GetStringValue(string Name, string Default)
        {
            string Result = default(string);
            TElJsonEntity Node;
            Node = this.GetValueIfExists(Name);
            if (Node == null ? true : !(Node is TElJsonValue))
                Result = Default;
            else
                if ((Node as TElJsonValue).IsNull)
                Result = Default;
            else
                Result = (Node as TElJsonValue).AsString;
            return Result;
        }

        /// <summary>
        /// Non-throwing lookup: null means the name is absent.
        /// </summary>
        public TElJsonEntity GetValueIfExists(string Name)
        {
            TElJsonEntity Result = default(TElJsonEntity);
            int Index;
            Index = FValues.IndexOf(Name);
            if (Index < 0)
                Result = null;
            else
                Result = FValues.get_Objects(Index) as TElJsonEntity;
            return Result;
        }

        public int IndexOf(string Name)
        {
            int Result;
            Result = FValues.IndexOf(Name);
            return Result;
        }

        /// <summary>
        /// Returns the position the member held before removal. A missing name throws, unlike
        /// IndexOf and ValueExists, which only report absence.
        /// </summary>
        public int Remove(string Name)
        {
            int Result;
            Result = FValues.IndexOf(Name);
            if (Result < 0)
                throw new EElJsonError(string.Format(@"Name ""{0}"" was not found", Name));
            FValues.RemoveAt(Result);
            return Result;
        }

        /// <summary>
        /// Bounds-checked access by position; together with Count and ValueAtIndex it lets callers
        /// walk the members in list order.
        /// </summary>
        public string NameAtIndex(int Index)
        {
            string Result = default(string);
            if ((Index < 0) | (Index >= FValues.Count))
                throw new EElJsonError(string.Format(@"Value index out of bounds: {0}", Index));
            Result = FValues[Index];
            return Result;
        }

        public TElJsonEntity ValueAtIndex(int Index)
        {
            TElJsonEntity Result = default(TElJsonEntity);
            if ((Index < 0) | (Index >= FValues.Count))
                throw new EElJsonError(string.Format(@"Value index out of bounds: {0}", Index));
            Result = FValues.get_Objects(Index) as TElJsonEntity;
            return Result;
        }

        public bool ValueExists(string Name)
        {
            bool Result = default(bool);
            Result = FValues.IndexOf(Name) >= 0;
            return Result;
        }

        /// <summary>
        /// Creates a scalar member when the name is absent and overwrites an existing scalar
        /// through its AsBoolean setter. An existing array or object is not replaced; the call
        /// throws instead. Unlike SetValue, no empty-name check is made.
        /// </summary>
        public void SetBooleanValue(string Name, bool Value)
        {
            TElJsonEntity Node;
            Node = this.GetValueIfExists(Name);
            if (Node == null)
            {
                Node = new TElJsonValue(Value);
                FValues.AddObject(Name, Node);
            }
            else
                if (Node is TElJsonValue)
                (Node as TElJsonValue).AsBoolean = Value;
            else
                throw new EElJsonError(@"Not expected type of the value");
        }

        /// <summary>
        /// Same pattern as SetBooleanValue, using the AsNumber setter on an existing scalar.
        /// </summary>
        public void SetDoubleValue(string Name, double Value)
        {
            TElJsonEntity Node;
            Node = this.GetValueIfExists(Name);
            if (Node == null)
            {
                Node = new TElJsonValue(Value);
                FValues.AddObject(Name, Node);
            }
            else
                if (Node is TElJsonValue)
                (Node as TElJsonValue).AsNumber = Value;
            else
                throw new EElJsonError(@"Not expected type of the value");
        }

        /// <summary>
        /// Same pattern as SetBooleanValue, using the AsInteger setter on an existing scalar.
        /// </summary>
        public void SetIntegerValue(string Name, long Value)
        {
            TElJsonEntity Node;
            Node = this.GetValueIfExists(Name);
            if (Node == null)
            {
                Node = new TElJsonValue(Value);
                FValues.AddObject(Name, Node);
            }
            else
                if (Node is TElJsonValue)
                (Node as TElJsonValue).AsInteger = Value;
            else
                throw new EElJsonError(@"Not expected type of the value");
        }

        /// <summary>
        /// Same pattern as SetBooleanValue, using the AsString setter on an existing scalar.
        /// </summary>
        public void SetStringValue(string Name, string Value)
        {
            TElJsonEntity Node;
            Node = this.GetValueIfExists(Name);
            if (Node == null)
            {
                Node = new TElJsonValue(Value);
                FValues.AddObject(Name, Node);
            }
            else
                if (Node is TElJsonValue)
                (Node as TElJsonValue).AsString = Value;
            else
                throw new EElJsonError(@"Not expected type of the value");
        }

        public int Count
        {
            get
            {
                int Result;
                Result = GetCount();
                return Result;
            }
        }

        /// <summary>
        /// The getter throws for a missing name. The setter adds a member or replaces an existing
        /// one, and rejects empty names and null values through SetValue.
        /// </summary>
        [System.Runtime.CompilerServices.IndexerName("Value")]
        public TElJsonEntity this[string Name]
        {
            get
            {
                TElJsonEntity Result = default(TElJsonEntity);
                Result = GetValue(Name);
                return Result;
            }

            set
            {
                SetValue(Name, value);
                return;
            }
        }
    }
}
