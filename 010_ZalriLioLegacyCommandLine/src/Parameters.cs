namespace ZalriLio.Legacy.CommandLine {
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.IO;
	using System.Security.Permissions;
	using System.Text;
	using System.Text.RegularExpressions;
	using System.Xml;
	using System.Xml.Schema;
	using ZalriLio.Legacy.CommandLine.ArgDefinition;
	using ZalriLio.Legacy.CommandLine.Logging;
	using ZalriLio.Legacy.CommandLine.Rules;

    /// <summary>
    /// Represents the command line arguments
    /// </summary>
    [StrongNameIdentityPermission(System.Security.Permissions.SecurityAction.LinkDemand,
        PublicKey=
        "0x00240000048000009400000006020000002400005253413100040000" +
        "010001008fc10f454406bf85568f958675567383eb344ef516bec3937a" +
        "ad9239b15edf1eb663e2501ce211ab47fb6c26554697b487e8cda6b2d6" +
        "62b42146417d62aa9c74c4719bc5910db2659584adc4f07f0687744b03" +
        "8085b76cc6336a7108738ccfd0aabe44760ec94c8dfd29009fc2def784" +
        "55ce1920a2a5696d108734386ce04ad9"
    )]
	public class Parameters: ICloneable, IEnumerable<KeyValuePair<string, object>> {
		#region Elements, attributes for XML version of command line args

		private const string ELEMENT_ARGUMENT         = "argument";
		private const string ELEMENT_COMMANDLINE      = "commandline";
		private const string ELEMENT_EXCLUDE          = "exclude";
		private const string ELEMENT_INCLUDE          = "include";
		private const string ELEMENT_VALUE            = "value";

		private const string ATTR_NAME                = "name";
		private const string ATTR_VALUE               = "value";

		private const string ATTR_OBJECTTYPE          = "objecttype";
		private const string ATTR_MATCHES             = "matches";

		#endregion

		private static readonly Regex SPLITTER = new Regex(
			#region Regular Expression to split command line version of arguments
			"^-{1,2}" +			// saw Unix, Win, PowerShell style command lines use - or --
			"|^/" +				// saw Win style command lines use / as well
			"|=|:",				// saw SourceSafe use a colon and Win style use a '='
			#endregion
			RegexOptions.IgnoreCase | RegexOptions.Compiled
		);

		private static readonly Regex REMOVER = new Regex(
			"^['\"]?(.*?)['\"]?$",
			RegexOptions.IgnoreCase | RegexOptions.Compiled
		);

        private readonly CommandLineMetaDefinition m_Spec;

		private readonly IDictionary<string, object> m_Parameters =
			new Dictionary<string, object>(StringComparer.InvariantCultureIgnoreCase);

        private RuleSet m_Rules;
										
		#region Constructors
		
		/// <summary>Copy Constructor.</summary>
        /// <param name="original">source of data</param>
        public Parameters(Parameters original) {
            m_Spec = original.m_Spec;
			m_Parameters = new Dictionary<string,object>(original.m_Parameters);
            if(original.m_Rules != null) {
                m_Rules = new RuleSet(original.m_Rules);
            }
		}

		/// <summary>
		/// Constructor - Reads a new metadefinition of the command line and copies the
		/// parsed parameters and rules of an existing instance.
		/// </summary>
		/// <param name="metaDefinitionIn">A metadefinition of the command line (essentially a 
		/// grammar).</param>
        /// <param name="original">Stores the parsed command line.</param>
		public Parameters(Stream metaDefinitionIn, Parameters original) {
            m_Spec = new CommandLineMetaDefinition(metaDefinitionIn);
			m_Parameters = new Dictionary<string,object> (original.m_Parameters);
            if(original.m_Rules != null) {
                m_Rules = new RuleSet(original.m_Rules);
            }
		}

		/// <summary>Simple constructor.</summary>
        /// <param name="args">arguments to parse from the command line.</param>
        public Parameters(IEnumerable<string> args):
            this(null, args){
		}

        /// <summary>Constructor, callable from inside CommandLine.</summary>
        /// <param name="spec">definition of the command line format.</param>
        /// <param name="args">arguments to parse from the command line.</param>
        internal Parameters(CommandLineMetaDefinition spec, IEnumerable<string> args) {
            m_Spec = spec;
			string parameter = null;

			// Each argument on the command line is matched with a regular expression to
			// determine if it is a parameter switch, a value, or invalid.
			foreach(var arg in args) {
				// Split with a limit of 3 yields 1 part for a bare value, 2 for a switch with no
				// value, such as "/x" giving "" and "x", and 3 for a switch with a value, such as
				// "/x:y" giving "", "x" and "y". The limit keeps any further ':' or '=' inside the
				// value, so "/out:c:\a" gives "", "out" and "c:\a".
				string[] parts = SPLITTER.Split(arg, 3);

				switch(parts.Length){
					// A bare value belongs to the switch just before it. A value with no pending
					// switch is dropped silently.
					case 1: // No slash, colon, or equals in this line.
						if(parameter != null) {
							string val = parts[0];

							// check for quotes
							val = REMOVER.Replace(val, "$1");

							m_Parameters[parameter] = MaybeProcessMultipleOccurrences(parameter, val);
							parameter = null;
						}
						break;

					// A new switch arrives while one is still pending, so the pending one had no
					// value and is recorded as a boolean flag. A flag that repeats is rejected
					// here, even when its definition allows multiple occurrences.
					case 2: // use only the return.
						if(parameter != null) {
							if(m_Parameters.ContainsKey(parameter)){
                                ExitCode.Value = ExitCodes.ZalriLio_Duplication;
                                throw new CommandLineException(
									string.Format(Strings.ERR_DUPLICATESWITCH, parameter));
							}
							m_Parameters[parameter] = true;
						}

						parameter = ConvertParameter( parts[1] );
						break;
					case 3: // token delimiter, switch, what comes after switch:.
						if(parameter != null) {
							if(m_Parameters.ContainsKey(parameter)){
                                ExitCode.Value = ExitCodes.ZalriLio_Duplication;
                                throw new CommandLineException(
									string.Format(Strings.ERR_DUPLICATESWITCH, parameter));
							}
							m_Parameters[parameter] = true;
						}

						// Text before the separator means the argument did not start with '-',
						// '--' or '/', such as "a:b". That form is refused, not read as a switch.
						string slashOrColon = parts[0].Trim();
						if(slashOrColon != "") {
                            ExitCode.Value = ExitCodes.Usage;
                            throw new CommandLineException(
								string.Format(Strings.ERR_INVALIDARGBECAUSEOFMISSINGSLASH, slashOrColon));
						}
						parameter = ConvertParameter( parts[1] );
						var param = REMOVER.Replace(parts[2], "$1");

						m_Parameters[parameter] = MaybeProcessMultipleOccurrences(parameter, param);

						parameter = null;
						break;
				}
			}

			// A trailing switch with no value becomes a flag, under the same duplicate rule as
			// above.
			if(parameter != null) {
				if(m_Parameters.ContainsKey(parameter)){
                    ExitCode.Value = ExitCodes.ZalriLio_Duplication;
                    throw new CommandLineException(
						string.Format(Strings.ERR_DUPLICATESWITCH, parameter));
				}
				m_Parameters[parameter] = true;
			}

			// This runs after every token has been read, so the list expansion and the checks see
			// the complete set.
			FinishOff(false);

            // "executiontime" is accepted even when the definition does not support it, and it
            // only starts a timer.
            if(m_Parameters.ContainsKey ("executiontime")) {
                CommandLine.StartExecutionTimer();
            }
        }

		#endregion

        /// <summary>
        /// Converts numeric strings to typed values in place. It runs after ExpandLists, so a
        /// multi-valued argument is already a list and each element is converted. Flags are
        /// skipped. Parse uses the current culture and throws on bad text.
        /// </summary>
        private void SubstituteNumericTypes() {
            // If no spec exists - no argument type information is available.
            if(m_Spec == null) {
                return;
            }

            IList<string> parameterNames =
                new List<string>(m_Parameters.Keys);

            // Loop through each parameter name
            foreach(string key in parameterNames) {
                ArgumentMetaDefinition arg = m_Spec[key];

                //If this parameter is numeric data type 
                object val;
                if(arg != null && arg.IsNumeric &&
                    m_Parameters.TryGetValue(key, out val) && (val is bool) == false )
                {
                    IList argsArray = val as IList;

                    switch(arg.Type) {
                        case ArgType.Double:   //    Translate each value to the the appropriate .NET Double type
                            if(argsArray != null) {
                                for(int i = 0, count = argsArray.Count; i < count; ++i) {
                                    argsArray[i] = double.Parse(argsArray[i].ToString());
                                }
                            } else {
                                m_Parameters[key] = double.Parse(val.ToString());
                            }
                            break;

                        case ArgType.Float:    //    Translate each value to the the appropriate .NET Float type
                            if(argsArray != null) {
                                for(int i = 0, count = argsArray.Count; i < count; ++i) {
                                    argsArray[i] = float.Parse(argsArray[i].ToString());
                                }
                            } else {
                                m_Parameters[key] = float.Parse(val.ToString());
                            }
                            break;

                        case ArgType.Integer:  //    Translate each value to the the appropriate .NET Integer type
                            if(argsArray != null) {
                                for(int i = 0, count = argsArray.Count; i < count; ++i) {
                                    argsArray[i] = int.Parse(argsArray[i].ToString());
                                }
                            } else {
                                m_Parameters[key] = int.Parse(val.ToString());
                            }
                            break;

                        case ArgType.Long:     //    Translate each value to the the appropriate .NET Long type
                            if(argsArray != null) {
                                for(int i = 0, count = argsArray.Count; i < count; ++i) {
                                    argsArray[i] = long.Parse(argsArray[i].ToString());
                                }
                            } else {
                                m_Parameters[key] = long.Parse(val.ToString());
                            }
                            break;
                    }
                }
            }
        }

        /// <summary>Endcode function, shared between constructors.</summary>
        /// <param name="xmlInitDone">True if the arguments were already read from the argument file.</param>
        private void FinishOff(bool xmlInitDone) {
            // Turn parameters into lists in all cases except those where
            //	scalars are explicitly required by the user.
            ExpandLists();

            // Always replace enumerated aliases with actual values
            ReplaceEnumAliases();

            // Quietly set the operation mode according to a simple trap on some
            //	parameters.
            SetOperationMode();

            // Check for missing required args or other undesirable conditions
            CheckComplain();

            // Looks for usage and warns the users.
            WarnDeprecated();

            //Translate doubles into the appropriate .NET double type.
            SubstituteNumericTypes();

            // The argument file is read only on the first pass. ReadArgsFromXmlFile2 calls
            // FinishOff(true), and that flag stops it reading the file again. Asking for help
            // skips the file entirely.
            if(this["help"] == null && this["argfile"] != null && !xmlInitDone) {
                ReadArgsFromXmlFile2();
            }
        }

		/// <summary> 
		/// Exclude / include arguments are parsed and discarded - they are not 
		/// put into parameters or stored. The parameters are parsed and stored in
		/// the rule set.
		/// </summary>
        /// <param name="element">Node to parse.</param>
		private void HandleIncludeExcludeRule (XmlElement element) {
			// This needs a definition, because specarg.Delimiter is used whenever the "matches"
			// attribute is present.
			string name      = ConvertParameter(element.Name.ToLower());
			var    specarg   = m_Spec[name];
			string ruleType  = element.GetAttribute(ATTR_OBJECTTYPE);
			string selection = element.GetAttribute(ATTR_MATCHES);

			// Legacy inner text in the form dbo.XXXX, more modern is matches element.
			if(selection != null && selection.Trim().Length > 0) {
				ruleType = ruleType + specarg.Delimiter + selection;
			} else {
				ruleType = element.InnerXml;
			}

			m_Parameters[name] = MaybeProcessMultipleOccurrences(name, ruleType);
        }
		#region Validation

		/// <summary>
		/// Any schema validation error ends the run with a Configuration exit code.
		/// </summary>
		public void HandleValidationEvent(object sender, ValidationEventArgs ev) {
			if(ev.Exception != null) {
				ExitCode.Value = ExitCodes.Configuration;
				throw new CommandLineException(
					string.Format(Strings.ERR_XMLVALIDATIONERROR, ev.Exception.Message), ev.Exception);
			}
		}
		#endregion

		private bool HasChildElements(XmlElement element) {
			foreach(XmlNode child in element.ChildNodes) {
				if(child is XmlElement) {
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Needs to spit out a single string with an appropriate delimiter appended to
		///	insert into an existing array of strings.  That is for example: a singleton
		///	of multi valued or multi parameter occurrence turns into compound type, then
		///	a string of compound type delimiters.
		/// </summary>
		/// <param name="element">Parse to handle.</param>
		private void HandleArgumentElement2 (XmlElement element) {
			string name      = ConvertParameter(element.Name);
			var    specarg = m_Spec[name];

			if(specarg == null || !specarg.IsSupported) {
				// execmetrics non supported switch can be used and we'll do the nothing bit.
				if("executiontime" == name) { 
					m_Parameters[name] = true;
					return;
				}
                ExitCode.Value = ExitCodes.Configuration;
				throw new CommandLineException(string.Format(Strings.ERR_INVALIDARG, name));
			}

			// An argument file cannot name another argument file, so there is no nesting or
			// recursion.
			if("argfile".ToLower() == name.ToLower()) {
				ExitCode.Value = ExitCodes.Usage;
				throw new CommandLineException(
					string.Format(Strings.ERR_INVALIDARGINXML, "argfile"));
			}

			// Text with no child elements is stored as one raw string. ExpandLists splits it on
			// the delimiter later.
			if(specarg.Values != ValueMultiplicity.None && !HasChildElements(element)) {
				m_Parameters[name] = MaybeProcessMultipleOccurrences(name, element.InnerText);
				return;
			}


			// Each <value> child is joined with the delimiter, so that the later split restores
			// one item per child. For example, values "a" and "b" with ',' give "a,b".
			if(ValueMultiplicity.Multi == specarg.Values ||
					ArgType.Compound == specarg.Type)
			{
				string raw = null;
				foreach(XmlNode child in element.ChildNodes) {
					if((child is XmlElement) && ELEMENT_VALUE == child.Name) {
						if(raw != null) {
							// Add a delimiter - argument type defines the delimiter.
							raw += specarg.Delimiter;
						} else {
							// Make it a string
							raw = "";
						}
						raw += child.InnerText;
					}
				}
				// No value was found for a value type (multi)
				if(raw == null) {
					ExitCode.Value = ExitCodes.Usage;
					throw new CommandLineException(string.Format(Strings.ERR_NOVALUES, name));
				}

				// Handles multi-parameter occurrences.
				m_Parameters[name] = MaybeProcessMultipleOccurrences(name, raw);
				return;
			}

			// Converts arguement to a boolean, we found the element, so set true.
			if(ValueMultiplicity.None == specarg.Values) {
				if(m_Parameters.ContainsKey(name)) {
					ExitCode.Value = ExitCodes.ZalriLio_Duplication;
					throw new CommandLineException(
						string.Format(Strings.ERR_DUPLICATESWITCH, name));
				}
				m_Parameters[name] = true;
				return;
			}
			ExitCode.Value = ExitCodes.Usage;
			throw new CommandLineException(string.Format(Strings.ERR_ILLEGALARGSPEC, name));
		}

		/// <summary>Helper - reads the arguments from XML and conforms to a schema
        /// provided.</summary>
        private void ReadArgsFromXmlFile2() {

			XmlDocument document = new XmlDocument();
			string file = (string) this["argfile"];

			try {
				XmlTextReader xml = new XmlTextReader(file);
				// With no resolver, external entities and DTDs are not fetched when the file is
				// loaded.
				xml.XmlResolver = null;

				// And now into the string to be treated just like the command line must be.
				document.Load(xml);
				xml.Close();

				XmlElement root = document.DocumentElement;
				if (ELEMENT_COMMANDLINE != root.Name) {
                    ExitCode.Value = ExitCodes.DataError;
                    throw new CommandLineException(
						string.Format(Strings.ERR_XMLWRONGFORMAT, root.Name));
				}

				// The values taken from the command line are discarded, and the file's contents
				// replace them completely.
				m_Parameters.Clear();

				foreach(XmlNode child in root.ChildNodes) {
					if(child is XmlElement) {
						switch(child.Name) {
							case ELEMENT_INCLUDE:
								HandleIncludeExcludeRule((XmlElement) child);
								break;
							case ELEMENT_EXCLUDE:
								HandleIncludeExcludeRule((XmlElement) child);
								break;
							default:
								HandleArgumentElement2((XmlElement) child);
								break;
						}
					}
				}
                
				FinishOff(true);
			} catch (ArgumentException e) {
                ExitCode.Value = ExitCodes.ZalriLio_InvalidValue;
                throw new CommandLineException(e.Message, e);
			} catch (UnauthorizedAccessException e) {
                ExitCode.Value = ExitCodes.NoPermission;
                throw new CommandLineException(
					string.Format(Strings.ERR_ACCESSDENIED, file, e.Message), e);
			} catch (System.Security.SecurityException e) {
                ExitCode.Value = ExitCodes.NoPermission;
                throw new CommandLineException(
					string.Format(Strings.ERR_ACCESSDENIED, file, e.Message), e);
			} catch(XmlException e) {
                ExitCode.Value = ExitCodes.DataError;
				throw new CommandLineException(
					string.Format(Strings.ERR_REPORTXMLEXCEPTION, file, e.Message), e);
			} catch(XmlSchemaException e) {
                ExitCode.Value = ExitCodes.DataError;
				throw new CommandLineException(
					string.Format( Strings.ERR_REPORTXMLSCHEMAEXCEPTION, file, e.Message), e);
			} catch(System.IO.FileNotFoundException e) {
                ExitCode.Value = ExitCodes.IOError;
				throw new CommandLineException(
					string.Format(Strings.ERR_REPORTXMLFILENOTFOUND, file), e);
			} catch(System.IO.IOException e) {
                ExitCode.Value = ExitCodes.IOError;
				throw new CommandLineException(
					string.Format(Strings.ERR_XMLIOERROR, file, e.Message), e);
            }
        }
		#region Enforce Cardinality;

		/// <summary>
		/// The following code block handles multi occurrences (.e.g -schemainclude...).
		/// When a paramater is the second (third, fourth, etc.), occurrence and replaces
		/// the existing value it creates a value collection and stores it in dictionary, 
		/// or else just stores the object.  As this is only done when the occurrence is 
		/// more than once, any 'collection' values created in strings or other objects in
		/// parsing and assigned by schema to the parameter are preserved, these are 
		/// normalised later.
		/// </summary>
		/// <param name="parameter">Input argument to check for.</param>
		/// <param name="argValue">Value of the argument.</param>
		/// <returns>Values amalgamated if multi type.</returns>
		private object MaybeProcessMultipleOccurrences(string parameter,object argValue)
		{
			// The first occurrence is returned unchanged. Only a second occurrence builds a list.
			if(m_Parameters.ContainsKey(parameter))
			{
				// Initialise later if spec is present else if non encountered - issue with it.
				ArgumentMetaDefinition spec = null;
				if(m_Spec != null) {
					spec = m_Spec[parameter];
					if(spec == null || !spec.IsSupported) {
						if("executiontime" == parameter) {
							return true;
						}
						ExitCode.Value = ExitCodes.Usage;
						throw new CommandLineException(string.Format(Strings.ERR_INVALIDARG, parameter));
					}
				}

                // Without a definition, every repeat is allowed and collected into a list. With
                // one, repeats are allowed only for ArgOccurs.Multi.
                if(m_Spec == null || spec.Occurrences == ArgOccurs.Multi){
                    // Security/Sanity check.
					object existing = m_Parameters[parameter];
					IList existingAsList = existing as IList;
					// A scalar already stored is wrapped in a new list, for example "a" and then
					// "b" give ["a","b"]. A list already stored has the new value appended to it
					// in place.
					if(existingAsList == null){
						existingAsList = new ArrayList();
						existingAsList.Add(existing);
					}
					existingAsList.Add(argValue);
					argValue = existingAsList;
				}else{	// Check if parameter is single valued and duplicated
					ExitCode.Value = ExitCodes.ZalriLio_Duplication;
					throw new CommandLineException(
						string.Format(Strings.ERR_DUPLICATESWITCH, parameter));
				}
			}

			return argValue;
		}
		#endregion

		#region Public Access
		/// <summary>Indexer returns the default value from the schema if the value is
        /// not set.</summary>
        public object this[string param] {
            // The default from the definition is returned only when the key is absent and the
            // definition has a default. With no definition, an absent key returns null.
            get {
				ArgumentMetaDefinition spec = null;
				if(m_Spec != null) {
					m_Spec.Arguments.TryGetValue(param, out spec);
				}

				object val = null;

				if(!m_Parameters.TryGetValue(param, out val) && spec != null && spec.HasDefault) {
					val = spec.Default;
				}

                return val;
            }
			// Setting null removes the key, so that this indexer reports it as absent.
			set {
				if(value == null) {
					m_Parameters.Remove(param);
				} else {
					m_Parameters[param] = value;
				}
			}
        }

		/// <summary>
		/// Sets the operation mode (verbose or quiet) according to the parameters.
		/// </summary>
		private void SetOperationMode () {
			// Verbose wins when both verbose and quiet are given.
			if (this["verbose"] != null) {
                CommandLine.OperationMode = OperationMode.Verbose;
			} else if(this["quiet"] != null) {
                CommandLine.OperationMode = OperationMode.Quiet;
            }
		}

		/// <summary>
		/// Check that all arguments required are present, and throw an exception
		/// naming them.
		/// </summary>
		private void CheckRequiredComplain() {
			// No spec means no checking to do or that this is a derived class -
			// must do its own.
			if(m_Spec == null) {
				return;
			}
			IDictionary<string, ArgumentMetaDefinition> definitions = m_Spec.Arguments;

            var missing = new StringBuilder();  // list of missing required parameters.

            foreach(var kvp in definitions) {
				// Skip double checking aliases, which refer to the same instance.
                if(kvp.Key == kvp.Value.Alias) {
                    continue;
                }

                if(kvp.Value.IsRequired && this[kvp.Key] == null){
					if( missing.Length > 0 ) {
                        missing.Append(", ");
                    }
                    missing.Append("/" + kvp.Key);
				}
			}
			
            if(missing.Length > 0){
                ExitCode.Value = ExitCodes.Usage;
                throw new CommandLineException(string.Format (Strings.ERR_MISSINGREQUIRED, missing));
            }

			// Do not check the remaining required options if we have a complete set from
			// an argument file.
			if(this["argfile"] != null) {
				return;
			}

			IList<string> require_one_of = m_Spec.RequireOneOf;

			// Handle the RequireOneOf constraint.
			if(require_one_of == null) {
				return;
			}

			// The method returns as soon as one listed switch is present. Otherwise it fails and
			// names all of them.
			foreach(string req in require_one_of) {
				if(this[req] != null) {
					return;
				}
				if(missing.Length  > 0) {
					missing.Append(", ");
				}
				missing.Append ("/" + req);
			}

            ExitCode.Value = ExitCodes.Usage;
            throw new CommandLineException(string.Format(Strings.ERR_ATLEASTONEREQUIRED, missing));
		}

		private void CheckExclusionsComplain(string argName) {
			// No spec means no checking to do.
			if(m_Spec == null) {
				return;
			}

            ArgumentMetaDefinition arg = m_Spec[argName];
            if(arg == null) {
                if("executiontime" == argName) {
                    return;
                }
            }

			var excludes = arg.Excludes;
			if(excludes == null || excludes.Length == 0) {
				return;
			}
			
			foreach(var key in excludes) {
				// "*" means this switch excludes every other defined switch that is present,
				// except verbose and quiet.
				if(key == "*") {
					foreach(string paramName in m_Spec.Arguments.Keys) {
						if(m_Parameters.ContainsKey(paramName) && paramName != argName && paramName != "verbose" && paramName != "quiet") {
							ExitCode.Value = ExitCodes.ZalriLio_Dependency;
							throw new CommandLineException(string.Format(Strings.ERR_EXCLUDES, argName, paramName));
						}
					}
				} else if(this[key] != null) {
                    ArgumentMetaDefinition excludedArg = m_Spec[key];
                    if(excludedArg == null) {
                        ExitCode.Value = ExitCodes.Usage;
                        throw new CommandLineException(string.Format(Strings.ERR_INVALIDARG, key));
                    }

					// Only an explicit switch counts as a conflict. A value that comes from a
					// default does not.
					if(m_Parameters.ContainsKey(key)) {
						ExitCode.Value = ExitCodes.ZalriLio_Dependency;
						throw new CommandLineException(string.Format(Strings.ERR_EXCLUDES, argName, key));
					}
				}
			}
		}

		private void CheckExclusionsComplain() {
			foreach(string param in m_Parameters.Keys)  {
				CheckExclusionsComplain(param);
			}
		}

		private void CheckDependenciesComplain(string argName){
			// No spec means no checking to do.
			if(m_Spec == null) {
				return;
			}

            ArgumentMetaDefinition arg = m_Spec[argName];
            if(arg == null) {
                if("executiontime" == argName) {
                    return;
                }
            }

			var depends = arg.Depends;
			if(depends == null || depends.Length == 0) {
				return;
			}

			// A dependency can be met by a default value, because the check goes through the
			// indexer.
			foreach(var key in depends) {
				if(this[key] == null){
					ExitCode.Value = ExitCodes.ZalriLio_Dependency;
					throw new CommandLineException(string.Format(Strings.ERR_DEPENDS, argName, key));
				}
			}
		}

		private void CheckDependenciesComplain() {
			foreach(string param in m_Parameters.Keys) {
				CheckDependenciesComplain(param);
			}
		}

		/// <summary>
		/// Check that enumerated values are among those allowed.
		/// </summary>
		/// <param name="def">Definition of the enumerated argument to check.</param>
		private void CheckEnumValuesComplain (ArgumentMetaDefinition def) {
			object val;
			if (m_Parameters.TryGetValue(def.Name, out val)) {
				string  raw  = val as string;
				IList list = val as IList;
				if (raw != null) {
					if (! def.Enumeration.ContainsValue(raw)) {
                        ExitCode.Value = ExitCodes.ZalriLio_InvalidValue;
                        throw new CommandLineException(string.Format(Strings.ERR_INVALIDVALUE, def.Name, raw));
					}
				} else if(list != null) {
					foreach(string elem in list) {
						if( ! def.Enumeration.ContainsValue(elem)) {
                            ExitCode.Value = ExitCodes.ZalriLio_InvalidValue;
                            throw new CommandLineException(string.Format(Strings.ERR_INVALIDVALUE, def.Name, elem));
						}
					}
				} else {
					ExitCode.Value = ExitCodes.ZalriLio_InvalidValue;
					throw new CommandLineException(string.Format(Strings.ERR_INVALIDVALUE, def.Name, val));
				}
			}
		}


		/// <summary>
		/// Checks the givne enumerated compound type values as defined in the schema.
		/// As metaargs are candidates for compound types - these need special checks.
		/// </summary>
		/// <param name="def">Compound type aggregator.</param>
		/// <param name="subType">Sub type definitions.</param>
		/// <param name="index">Index of definition that is being added to.</param>
		private void CheckEnumValuesComplain(ArgumentMetaDefinition def, SubTypeMetaDefinition subType, int index) {
			// No spec means no checking to do.
			if(m_Spec == null) {
				return;
			}

			IList list = m_Parameters[def.Name] as IList;
			if(list == null) {
				return;
			}

			EnumMetaDefinition enumSpec = m_Spec.GetEnumeration (subType.Reference);
            if(enumSpec == null) {
                ExitCode.Value = ExitCodes.Software;
                throw new CommandLineMetaDefinitionException(string.Format(Strings.ERR_INVALIDENUMREF, def.Name, subType.Reference));
            }

			// Every occurrence of a compound argument is a list of parts. An occurrence with too
			// few parts is reported as its values joined with the delimiter.
			foreach(IList elem in list) {
				if(elem.Count <= index) {
					string value = "";
					for (int i = 0, count = elem.Count; i < count; ++i) {
						if( i > 0 ) {
							value += def.Delimiter;
						}
						value += elem[i];
					}
					ExitCode.Value = ExitCodes.ZalriLio_InvalidValue;
					throw new CommandLineException(string.Format(Strings.ERR_INVALIDVALUE, def.Name, value));
				}
				string raw = (string) elem[index];
				if(subType.IsMultiValued) {
					string[] vals = raw.Split(subType.Delimiter);
					foreach(string val in vals) {
						if(!enumSpec.ContainsValue(val)) {
							ExitCode.Value = ExitCodes.ZalriLio_InvalidValue;
							throw new CommandLineException(string.Format(Strings.ERR_INVALIDVALUE, def.Name, val));
						}
					}
				} else {
					if( ! enumSpec.ContainsValue((string)elem[index])) {
						ExitCode.Value = ExitCodes.ZalriLio_InvalidValue;
						throw new CommandLineException(string.Format(Strings.ERR_INVALIDVALUE, def.Name, elem[index]));
					}
				}

			}
		}

		private void CheckEnumValuesComplain (string argName) {
			// No spec means no checking to do.
			if(m_Spec == null) {
				return;
			}

			ArgumentMetaDefinition def = m_Spec[argName];
			if(def == null) {	
				if("executiontime" == argName) { 
					return;
				}

				ExitCode.Value = ExitCodes.Usage;
				throw new CommandLineException(string.Format(Strings.ERR_INVALIDARG, argName));
			}
			
			// Check according to the argument type.
			ArgType type = def.Type;
			switch (type) {
				case ArgType.Enum:
					CheckEnumValuesComplain(def);
					break;
				case ArgType.Compound:
					CompoundTypeMetaDefinition agg = def.CompoundDefinition;
					for(int i = 0, count = agg.Count; i < count; ++i) {
						SubTypeMetaDefinition sub = agg[i];
						if(ArgType.Enum == sub.Type) {
							// This could be formalised to use a contract, but generally only one
							//	per compound argument makes sense.
							CheckEnumValuesComplain(def, sub, i);
						}
					}
					break;
				default:
					break;
			}
		}


		private void CheckEnumValuesComplain () {
			foreach (string param in m_Parameters.Keys) {
				CheckEnumValuesComplain(param);
			}
		}

		/// <summary>
		/// Checks that the number of values given for each parameter on the command
		/// line matches its definition in the schema.
		/// </summary>
		private void CheckParameterValuesComplain () {
			// No spec means no checking to do.
			if(m_Spec == null) {
				return;
			}

			foreach (string param in m_Parameters.Keys) {
				ArgumentMetaDefinition def = m_Spec[param];
				if(def != null) {
					// None must be a true flag, Single must carry a value and not be a bare
					// switch, and Multi must already be a list after ExpandLists.
					switch(def.Values) {
						case ValueMultiplicity.None:
							if(!(this[param] is bool) || ! (bool) this[param]) {
								ExitCode.Value = ExitCodes.ZalriLio_DoesNotAcceptValue;
								throw new CommandLineException(string.Format(Strings.ERR_VALUESNOTACCEPTED, param));
							}
							break;
						case ValueMultiplicity.Single:
							if( this[param] is bool && (bool) this[param]) {
								ExitCode.Value = ExitCodes.Usage;
								throw new CommandLineException(string.Format(Strings.ERR_NOVALUES, param));
							}
							break;
						case ValueMultiplicity.Multi:
							if(!(this[param] is IList)) {
								ExitCode.Value = ExitCodes.Usage;
								throw new CommandLineException(string.Format(Strings.ERR_NOVALUES, param));
							}
							break;
					}
				}
			}
		}

		/// <summary>
		/// Checks that a given numeric parameter is within the range provided.
		/// </summary>
		private void CheckNumericValuesComplain() {
			// No spec means no checking to do.
			if(m_Spec == null) {
				return;
			}


			foreach(string param in m_Parameters.Keys) {
				ArgumentMetaDefinition def = m_Spec[param];
				if( def != null && def.IsNumeric && def.Values != ValueMultiplicity.None ) {
					IList list = this[param] as IList;
					switch(def.Values) {
						case ValueMultiplicity.Single:
							def.CheckInRangeComplain(this[param]);
							break;
						case ValueMultiplicity.Multi:
							if(list == null) {
								ExitCode.Value = ExitCodes.Usage;
								throw new CommandLineException(string.Format(Strings.ERR_NOVALUES, param));
							}
							foreach(var elem in list) {
								def.CheckInRangeComplain(elem);
							}
							break;
					}
				}
			}
		}

		private void CheckValidPathNameComplain(ArgumentMetaDefinition	arg, object path) {
			if(path == null || path.ToString().Trim().Length == 0) {
				throw new CommandLineException(string.Format(Strings.ERR_INVALIDPATH, arg.Name));
			}
		}

		/// <summary>
		/// Checks paths are specified correctly, and report exception if not.
		/// </summary>
		private void CheckPathNamesComplain() {
			// No spec means no checking to do.
			if(m_Spec == null) {
				return;
			}

			IList list;

			foreach (string param in m_Parameters.Keys) {
				ArgumentMetaDefinition arg = m_Spec[param];
				if(arg != null) {
					if(ArgType.File == arg.Type || ArgType.Directory == arg.Type) {
						if (arg.Values != ValueMultiplicity.None) {
							list = this[param] as IList;
							switch(arg.Values) {
								case ValueMultiplicity.Single:
									CheckValidPathNameComplain(arg, this[param]);
									break;
								case ValueMultiplicity.Multi:
									if(list == null) {
										ExitCode.Value = ExitCodes.Usage;
										throw new CommandLineException(string.Format(Strings.ERR_NOVALUES, param));
									}
									foreach(object val in list) {
										CheckValidPathNameComplain(arg, val);
									}
									break;
							}
						}
					}
				}
			}
		}


		private void CheckComplain () {
			// No spec means no checking to do.
			if(m_Spec == null) {
				return;
			}

			// When help is asked for, the validation checks are skipped so that a partial command
			// line can still show help. The numeric range check always runs.
			if(this["help"] == null) {
				CheckRequiredComplain();
				CheckExclusionsComplain();
				CheckDependenciesComplain();
				CheckEnumValuesComplain();
				CheckParameterValuesComplain();
				CheckPathNamesComplain();
			}
			// This runs before SubstituteNumericTypes, so CheckInRangeComplain receives the values
			// as they were parsed from the command line or the file.
			CheckNumericValuesComplain();
		}

		/// <summary>
		/// Writes deprecated usage warnings based upon values that the schema warns
		/// users about if used, as well as by the whole mechanism of the schema.
		/// </summary>
		private void WarnDeprecated() {
			// No spec means no deprecation information.
			if(m_Spec == null) {
				return;
			}

			foreach (KeyValuePair<string, object> val in m_Parameters) {
				ArgumentMetaDefinition spec;
				if(!m_Spec.Arguments.TryGetValue(val.Key, out spec)) {
					continue;
				}
				if(spec.IsDeprecated) {
					Logger.Warn( spec.GetChildElementText("additionalText"));
				}
				if(spec.Type == ArgType.Enum) {
					var enumerator = spec.Enumeration;
					var single = val.Value as string;
					if(single != null) {
	                    if(enumerator[single].IsDeprecated) {
		                    Logger.Warn(enumerator[single].Text);
			            }
					}
					else {
						foreach(string s in (IEnumerable) val.Value) {
							if(enumerator[s].IsDeprecated) {
								Logger.Warn(enumerator[s].Text);
							}
						}
					}
				}
			}

		}
		#endregion

		#region Conversion and Normalisation/Standardisation

		/// <summary>
		/// ConvertParameter - If possible, convert the given parameter 'parameter' to
		/// its plain English equivalent as specified in the metadefinition for the 
		/// command line parameters.
		/// </summary>
        /// <param name="parameter">Parameter to convert.</param>
        /// <returns>Converted parameter.</returns>
		private string ConvertParameter (string parameter) {
			if(m_Spec == null) {
				return parameter;
			}

            ArgumentMetaDefinition def;
			// Lookup uses the definition's dictionary, so an alias resolves to the canonical name
			// through def.Name.
			m_Spec.Arguments.TryGetValue(parameter, out def);
            if(def == null || ! def.IsSupported) {
				// execmetrics non-supported switch can be used and we'll do the nothing bit.
				if("executiontime" == parameter) { 
					return("executiontime");
				}

				ExitCode.Value = ExitCodes.Usage;
				throw new CommandLineException(string.Format(Strings.ERR_INVALIDARG, parameter));
			}
            return def.Name;
		}

		private IList SplitCompoundOrMultiType(ArgumentMetaDefinition argSpec, object raw) {
			// Paramater splitting strings - such that two arrays
			IList list = new ArrayList();
			string[] splitParams = ((string) raw).Split(argSpec.Delimiter);
			foreach(string param in splitParams) {
				list.Add(param);
			}
			return list;
		}

		private void SplitCompoundType(ArgumentMetaDefinition argSpec, object raw) {
			IList list = new ArrayList();
			list.Add(SplitCompoundOrMultiType(argSpec, raw));
			m_Parameters[argSpec.Name] = list;
		}

		private void ExpandList (ArgumentMetaDefinition argSpec) {
			object val;
			m_Parameters.TryGetValue(argSpec.Name, out val);
			string     raw = val as string;
			IList list = val as IList;
			if (val == null) {
				return;
			}

			// A Multi value string is split into a list. A compound value is wrapped once more, so
			// that every occurrence is a list of parts, for example "a:b" gives [["a","b"]].
			if (raw != null) {  //String >>>>
				switch (argSpec.Values) {
					case ValueMultiplicity.Multi:
						m_Parameters[argSpec.Name] = SplitCompoundOrMultiType(argSpec, val);
						if(ArgType.Compound == argSpec.Type) {
							IList container = new ArrayList();
							container.Add(m_Parameters[argSpec.Name]);
							m_Parameters[argSpec.Name] = container;
						}
						break;
					// A single value of a switch that can repeat is still wrapped in a list, so
					// that callers always see a list for it.
					case ValueMultiplicity.None: case ValueMultiplicity.Single:
						switch (argSpec.Occurrences) {
							case ArgOccurs.Multi:
								if(ArgType.Compound == argSpec.Type) {
									SplitCompoundType(argSpec, val);
								}else{
									IList newCollection = new ArrayList();
									newCollection.Add(val);
									m_Parameters[argSpec.Name] = newCollection;
								}
								break;
						}
						break;
				}
			} else if (list != null) { // It's a collection of strings.........>>>>
				// Each string occurrence of a compound argument is split into its parts where it
				// sits in the list.
				if(ArgType.Compound == argSpec.Type) {
					for (int i = 0, count = list.Count; i < count; ++i) {
						string thisVal = list[i] as string;
						if(thisVal != null){
							string [] splitParams = thisVal.Split(argSpec.Delimiter);
							IList sublist = new ArrayList();
							if(splitParams != null) {
								foreach(string param in splitParams) {
									sublist.Add(param);
								}
							}
							list[i] = sublist;
						}
					}
				}else{
					// A multi-valued list is flattened, for example ["a,b","c"] gives
					// ["a","b","c"].
					switch (argSpec.Values) {
						case ValueMultiplicity.Multi:  // Process multiple entries
							IList newList = new ArrayList ();
							foreach (object thisVal in list) {
								string thisValAsString = thisVal as string;
								if (thisValAsString != null) {
									string [] splitParams = thisValAsString.Split(argSpec.Delimiter);
									if(splitParams != null) {
										foreach(string param in splitParams) {
											newList.Add(param);
										}
									}
								} else {
									// Value is non-string:
									newList.Add(thisVal);
								}
							}
							m_Parameters[argSpec.Name] = newList;
							break;
					}
				}
			}else{
                ExitCode.Value = ExitCodes.ZalriLio_InvalidValue;
				throw new CommandLineException(
					string.Format(Strings.ERR_INVALIDVALUE, argSpec.Name, val));
			}
		}

		/// <summary>
		/// If argument can be multiple or is multiple, and it has multiple elements
		/// separated by any delimiters then they are split up in to a list,
		/// to standardise upon.
		/// </summary>
		private void ExpandLists () {
			// No spec means no checking to do.
			if(m_Spec == null) {
				return;
			}

			IDictionary<string, ArgumentMetaDefinition> specargs = m_Spec.Arguments;

			ArgumentMetaDefinition def;
			foreach(string key in specargs.Keys) {
				def = specargs[key];
				if( def != null && key != def.Alias) {
					if( ValueMultiplicity.Multi == def.Values || ArgOccurs.Multi == def.Occurrences || ArgType.Compound == def.Type) {
						ExpandList(def);
					}
				}
			}
		}

		/// <summary>
		/// Looks up the actual value for an enumerated value given by the user.
		/// </summary>
		/// <param name="argSpec">Meta definition of argument.</param>
		/// <param name="enumSpec">Enumeration definition for the argument.</param>
		/// <param name="raw">Parameter that will be replaced with appropriate value.</param>
		/// <returns>The replacement value.</returns>
		private string GetReplacementValue(ArgumentMetaDefinition argSpec, EnumMetaDefinition enumSpec, string raw) {
            if( ! enumSpec.ContainsValue(raw)) {
                ExitCode.Value = ExitCodes.ZalriLio_InvalidValue;
				throw new CommandLineException(string.Format(Strings.ERR_INVALIDVALUE, argSpec.Name, raw));
			}
			return enumSpec[raw].UserValue;
		}

		/// <summary>
		/// Replace enumerated aliases with actual values .
		/// </summary>
		/// <param name="argSpec">Argument specification to expand.</param>
		private void ReplaceEnumAliases (ArgumentMetaDefinition argSpec) {
			object val;
			m_Parameters.TryGetValue(argSpec.Name, out val);
			string     single = val as string;
			string[]   array  = val as string[];
			IList list   = val as IList;
			bool?	 pseudo = val as bool?;
			if (val == null) {
				return;
			} 
			
			EnumMetaDefinition enumSpec = argSpec.Enumeration;
			if(enumSpec == null) {
                ExitCode.Value = ExitCodes.Software;
				throw new CommandLineMetaDefinitionException(string.Format(Strings.ERR_INVALIDENUMREF, argSpec.Name, argSpec.Reference));
			}

			if (single != null) {
				m_Parameters[argSpec.Name] = GetReplacementValue(argSpec, enumSpec, single);
			} else if(pseudo == true) {
				m_Parameters[argSpec.Name] = GetReplacementValue(argSpec, enumSpec, "true");
			} else if (array != null) {
				for(int i = 0, count = array.Length; i < count; ++i) {
					array[i] = GetReplacementValue(argSpec, enumSpec, array[i]);
				}
				m_Parameters[argSpec.Name] = array;
			} else if (list != null) {
				for(int i = 0, count = list.Count; i < count; ++i) {
					list[i] = GetReplacementValue(argSpec, enumSpec, list[i].ToString());
				}
				m_Parameters[argSpec.Name] = list;
			}
		}

		private void ReplaceEnumAliases () {
			// No spec means no checking to do.
			if(m_Spec == null) {
				return;
			}

			IDictionary<string, ArgumentMetaDefinition> specargs = m_Spec.Arguments;

			ArgumentMetaDefinition def;
			foreach(string key in specargs.Keys) {
				def = specargs[key];
				if( def != null && key != def.Alias) {
					if( def.Type == ArgType.Enum) {
						ReplaceEnumAliases(def);
					}
				}
			}
		}
		#endregion

		#region Rules
		/// <summary> instantiate the ruleset for collating rules regarding columns, schemas, views, etc.
		/// </summary>
		public void InitRules(IRuleFactory ruleFactory, IRuleMatcherFactory matcherFactory) {
			// The rule set is built only once. Later calls keep the rules that already exist,
			// including rules copied by the copy constructor.
			if(m_Rules != null) {
				return;
			}
			m_Rules = new RuleSet(this, ruleFactory, matcherFactory);
		}

		/// <summary>Read only property - accesses the Rule Set.</summary>
        public RuleSet Rules {
            get { return m_Rules; }
        }
		#endregion

		#region ToString representations
		private void AddArguments(StringBuilder builder) {
			foreach(string arg in m_Parameters.Keys) {
				if(ELEMENT_INCLUDE != arg && ELEMENT_EXCLUDE != arg) {
					builder.Append("    <argument name=\"");
					builder.Append(arg);
					builder.Append("\"");
					object obj=this[arg];
					if(obj != null && ! (obj is bool)) {
						if(obj is ICollection) {
							builder.Append(">\n");
							foreach(object o in (ICollection) obj) {
								builder.Append("        <value>");
								builder.Append(o.ToString());
								builder.Append("</value>\n");
							}
							builder.Append("    </" + ELEMENT_ARGUMENT + ">");
						} else {
							builder.Append(" value=\"");
							builder.Append(obj.ToString());
							builder.Append("\"/>\n");
						}
					} else {
						builder.Append("/>\n");
					}
				}
			}
		}


		private void AddArguments2(StringBuilder builder) {
			object obj;
			foreach(string arg in m_Parameters.Keys) {
				if(ELEMENT_INCLUDE != arg && ELEMENT_EXCLUDE != arg) {
					builder.Append("    <");
					builder.Append(arg);
					obj=this[arg];
					if(obj != null && !(obj is bool)){
						if(obj is ICollection){
							builder.Append(">\n");
							foreach(object o in (ICollection) obj) {
								// A compound occurrence is a list of parts, and each part is written as a value.
								ICollection parts = o as ICollection;
								foreach(object p in (parts ?? new object[] { o })) {
									builder.Append("        <value>");
									builder.Append(p.ToString());
									builder.Append("</value>\n");
								}
							}
							builder.Append("    </");
							builder.Append(arg);
							builder.Append(">\n");
						}else{
							builder.Append(">");
							builder.Append(obj.ToString());
							builder.Append("</");
							builder.Append(arg);
							builder.Append(">\n");
						}
					}else{
						builder.Append("/>\n");
					}
				}
			}
		}

		/// <summary>
		/// Creates and adds send information about include rules to the xml
		///	command line so that it can be viewed at a schema level.
		/// </summary>
		/// <param name="builder">Object to paste string output on.</param>
		private void AddIncludes(StringBuilder builder) {
			object obj;
			foreach(string arg in m_Parameters.Keys) {
				if(ELEMENT_INCLUDE == arg) {
					obj = this[arg];
					ICollection  collection = obj as ICollection;
					if(obj != null) {
						if(collection == null) {
							IList  input = new ArrayList();
							input.Add(obj);
							collection = input;
						}
						foreach(object o in collection) {
							if(o != null) {
								AppendRule(builder, ELEMENT_INCLUDE, o.ToString());
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Creates and adds  exclude information about include rules to the xml
		///	command line so that it can be viewed at a schema level.
		/// </summary>
		/// <param name="builder">Object to paste string output on.</param>
		private void AddExcludes(StringBuilder builder) {
			object obj;
			foreach(string arg in m_Parameters.Keys) {
				if(ELEMENT_EXCLUDE == arg) {
					obj = this[arg];
					ICollection collection = obj as ICollection;
					if(obj != null) {
						if(collection == null) {
							IList input = new ArrayList();
							input.Add( obj );
							collection = input;
						}
						foreach(object o in collection) {
							if(o != null) {
								AppendRule(builder, ELEMENT_EXCLUDE, o.ToString());
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Writes one include or exclude rule. A rule holding "objecttype:matches" is split at the
		/// first ':'; any other text is written as inner text.
		/// </summary>
		private static void AppendRule(StringBuilder builder, string element, string rule) {
			int split = rule.IndexOf(":");
			if(split < 0) {
				builder.Append("    <" + element + ">");
				builder.Append(rule);
				builder.Append("</" + element + ">\n");
				return;
			}
			builder.Append("    <" + element + " objecttype=\"");
			builder.Append(rule.Substring(0, split));
			builder.Append("\" matches=\"");
			builder.Append(rule.Substring(split + 1));
			builder.Append("\"/>\n");
		}

		/// <summary>Helper - Derived ToXmlString for new implementation.</summary>
        /// <returns>a string formatted as an xml command line.</returns>
		private string ToXmlStringNewAndImproved() {
			var builder = new StringBuilder();
            builder.Append("<?xml version=\"1.0\" encoding=\"utf-8\" ?>\n<" + ELEMENT_COMMANDLINE + ">\n");
			AddArguments2(builder);
			AddIncludes(builder);
			AddExcludes(builder);
			builder.Append("</" + ELEMENT_COMMANDLINE + ">");
			return builder.ToString();
		}
        /// <summary>
        /// Generates an Xml version of the original command line.
        /// </summary>
        /// <returns>Returns a string version of the command line as XML.</returns>
        public string ToXmlString() {
			return ToXmlStringNewAndImproved();
		}
		#endregion

		#region Cloneable and IEnumerable implementations

		///<summary>A clone of this instance.</summary>
        public Parameters Clone() {
			return(new Parameters(this));
		}
		object ICloneable.Clone() {
            return Clone();
		}

		public IEnumerator<KeyValuePair<string, object>> GetEnumerator() {
            return m_Parameters.GetEnumerator();
        }
        IEnumerator IEnumerable.GetEnumerator() {
            return GetEnumerator();
        }
        #endregion

    }
}
