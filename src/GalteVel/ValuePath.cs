/*
 * Holds a field path as a list of tokens and resolves it against an object graph. Parse splits a
 * dotted and bracketed string into tokens, drops "Array" segments, and caches the result per input
 * string, so equal strings share one instance. GetFieldDescriptorAndObject walks the tokens using
 * ReflectionUtility descriptors and is the common core of GetFieldDescriptor, GetFieldObject and
 * GetFieldTypeDescriptor. ToString writes the tokens back in dotted and bracketed form.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using GalteVelReflectionUtility;
using GalteVel;
using Newtonsoft.Json;

namespace GalteVel
{
    [System.Serializable]
    public class ValuePath
    {
        /// <summary>
        /// Every constructor copies into a new list, so a ValuePath never shares its list with the
        /// caller; only the indexer and Count expose it.
        /// </summary>
        [UnityEngine.SerializeField] private List<Token> path;

        public Token this[int index]
        {
            get { return path[index]; }
        }

		public int Count
        {
            get { return path.Count; }
        }

		public ValuePath(ValuePath inPath)
        {
            path = new List<Token>(inPath.path);
        }

		public ValuePath(List<Token> inTokens)
        {
            path = new List<Token>(inTokens);
        }

		public ValuePath(List<Token> inTokens, Token lastToken)
        {
            path = new List<Token>(inTokens);
            path.Add(lastToken);
        }

		public FieldDescriptor GetFieldDescriptor(object obj)
        {
            object objectInField = null;
            FieldDescriptor fieldDescriptor = null;
            GetFieldDescriptorAndObject(obj, out objectInField, out fieldDescriptor);
            return fieldDescriptor;
        }
        
        /// <summary>
        /// For a final name token this is the field's own type. For a final index token it is the
        /// element type of the collection field: an array's element type, or else the first generic
        /// argument, e.g. int for a List&lt;int&gt; field.
        /// </summary>
        public TypeDescriptor GetFieldTypeDescriptor(object obj)
        {
            if (path.Count == 0)
            {
                return null;
            }
            
            bool isIndex = path[path.Count - 1].IsIndex;
            
            System.Type fieldType = GetFieldDescriptor(obj).Info.FieldType;

            if (!isIndex)
            {
                return ReflectionUtility.GetDescriptor(fieldType);
            }

            if (fieldType.IsSubclassOf(typeof(System.Collections.IList)))
            {                
                return null;
            }

            System.Type elementType = fieldType.GetElementType();
            if (elementType == null)
            {
                elementType = fieldType.GetGenericArguments()[0];
            }
            return ReflectionUtility.GetDescriptor(elementType);
        }

		public object GetFieldObject(object obj)
        {
            object objectInField = null;
            FieldDescriptor fieldDescriptor = null;
            GetFieldDescriptorAndObject(obj, out objectInField, out fieldDescriptor);
            return objectInField;
        }
        
        /// <summary>
        /// Reports the final object and the descriptor of the last name token met. Index tokens
        /// move obj but keep field, so for items[3] the object is element 3 and the descriptor is
        /// the items field. An empty path, a null object at any step, an index into a non-IList, or
        /// an unknown name ends with both outputs null.
        /// </summary>
        public void GetFieldDescriptorAndObject(object obj, out object objectInField, out FieldDescriptor fieldDescriptor)
        {
            objectInField = null;
            fieldDescriptor = null;

            if (path.Count == 0)
            {
                return;
            }

            FieldDescriptor field = null;

            for (int i = 0; i < path.Count; i++)
            {
                if (obj == null)
                {
                    return;
                }

                Token token = path[i];

                // If we are trying to access data of SerializedVariantData then we should skip "data" layer of the path
                if (path.Count - 1 != i)
                {
                    // This applies only when an index token follows; a trailing "data", or one
                    // followed by a name, resolves as an ordinary field.
                    if (token.TokenString == "data")
                    {
                        if (path[i + 1].IsIndex)
                        {
                            // Skip "data" 
                            continue;
                        }
                    }
                }

                if (token.IsIndex)
                {
                    System.Collections.IList list = obj as System.Collections.IList;
                    if (list == null)
                    {
                        return;
                    }
                    obj = list[token.Index];
                }
                else
                {
                    TypeDescriptor typeDec = ReflectionUtility.GetDescriptor(obj.GetType());
                    field = typeDec.FieldsInfo.GetFieldDescriptor(token.TokenString, 0);
                    if (field != null)
                    {
                        obj = field.Info.GetValue(obj);
                    }
                    else
                    {
                        obj = null;
                    }
                }
            }

            objectInField = obj;
            fieldDescriptor = field;
        }
        
        /// <summary>
        /// Never evicted; Parse hands out the cached instance, so callers get the same object for
        /// equal input strings.
        /// </summary>
        static Dictionary<string, ValuePath> parsedPathes = new Dictionary<string, ValuePath>();

		/// <summary>
		/// Splits on '.' and on bracket pairs, each bracket's contents becoming its own token. The
		/// name before a '[' is emitted unless the previous character is ']', which lets indexes
		/// chain. Example: items.Array.data[2].name yields items, Array, data, 2, name, and m[1][2]
		/// yields m, 1, 2.
		/// </summary>
		public static ValuePath Parse(string input)
        {
            ValuePath path = null;
            if (parsedPathes.TryGetValue(input, out path))
            {
                return path;
            }

            List<Token> tokens = new List<Token>();

            int startToken = 0;
            for (int i = 0; i < input.Length; i++)
            {
                char c = input[i];

                if (c == '.')
                {
                    Token token = (Token)input.Substring(startToken, i - startToken);
                    tokens.Add(token);
                    i++;
                    startToken = i;
                }
                else if (c == '[')
                {
                    if (i == 0 || input[i - 1] != ']')
                    {
                        Token token = (Token)input.Substring(startToken, i - startToken);
                        tokens.Add(token);
                    }

                    int end = i + 1;
                    for (; end < input.Length; end++)
                    {
                        char c2 = input[end];
                        if (c2 == ']')
                        {
                            end++;
                            break;
                        }
                    }

                    Token indexToken = (Token)input.Substring(i + 1, end - i - 2);

                    tokens.Add(indexToken);
                    // When another '[' follows, i becomes end - 1 so the loop increment lands on
                    // that '['; otherwise end + 1 steps past the character after ']', normally a
                    // '.'.
                    i = end < input.Length && input[end] == '[' ? end - 1 : end + 1;
                    startToken = i;
                }
            }

            // Emits the trailing name; nothing is added when the input ends with ']', since
            // startToken is then past the end.
            if (startToken < input.Length)
            {
                Token token = (Token)input.Substring(startToken, input.Length - startToken);
                tokens.Add(token);
            }

            // Because "Array" tokens are dropped, parsing and ToString do not round-trip:
            // items.Array.data[2] prints back as items.data[2].
            tokens.RemoveAll(x => x == "Array");

            path = new ValuePath(tokens);
            parsedPathes.Add(input, path);
            return path;
        }

		/// <summary>
		/// Index tokens are written as [n] with no dot, and names after the first get a '.' prefix.
		/// Example: tokens items, data, 2, name, with 2 an index token, give items.data[2].name.
		/// </summary>
		public override string ToString()
        {
            StringBuilder result = new StringBuilder();
            for (int i = 0; i < path.Count; i++)
            {
                Token t = path[i];
                if (t.IsIndex == true)
                {
                    result.Append('[');
                }
                else if (i != 0)
                {
                    result.Append(".");
                }

                result.Append(t.TokenString);

                if (t.IsIndex)
                {
                    result.Append(']');
                }
            }
            return result.ToString();
        }
    }
}
