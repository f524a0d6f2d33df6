/*
 * Builds the documentation content for a CLR assembly stored in a database: a property block, a
 * reflected listing of its exported types and methods, and links to copies of its stored files.
 * ExtractProperties and ExtractExtraSections are the entry points. ExtractExtraSections runs
 * AddMethodSignatures and then AddRelatedFiles, and each one wraps its output in its own section.
 * Signatures come from loading each matching stored file's bytes with Assembly.Load and walking
 * its exported types through reflection. Related files are written to disk, either under the
 * documentation output folder or to a temporary file, depending on preview mode and output style.
 * A file that fails to load is skipped, and a file that fails to write is logged and left without
 * a link target.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using log4net;
using ZalriLio.SQLCompare.Engine;
using ZalriLio.Util;
using ZalriLio.SQLDoc.Engine.ContentRender.Model;
using ZalriLio.SQLDoc.Engine.ContentRender.Producer.HTML;
using ZalriLio.SQLDoc.Engine.ContentRender.Tagging;
using ZalriLio.SQLDoc.Engine.ObjectTree;
using ZalriLio.SQLDoc.Engine.Project;
using ZalriLio.SQLDoc.Engine.Properties;
using Prop = ZalriLio.SQLDoc.Engine.ContentRender.Tagging.Prop;

namespace ZalriLio.SQLDoc.Engine.ContentRender.Extract
{
	internal class ExtractAssembly : ExtractDatabaseObject, IHasExtendedProperties, IHasPermissions
	{
		public ExtractAssembly(RenderContext render, ObjectNode node)
			: base(render, node)
		{
			// Item is cast here, so the node must hold a ClrAssembly or null. The members below
			// check m_Assembly for null and emit empty properties or empty sections instead.
			m_Assembly = (ClrAssembly)Item;
		}

		/// <summary>
		/// True for both HTML output styles. AddRelatedFiles writes into the documentation folder
		/// and links relatively only when this is true and the render is not a preview.
		/// </summary>
		private bool IsHtml
		{
			get { return Render.Project.OutputStyle == OutputStyle.FramedHTML || Render.Project.OutputStyle == OutputStyle.StandardHTML; }
		}
		public ExtendedProperties ExtendedProperties
		{
			get { return m_Assembly == null ? null : m_Assembly.ExtendedProperties; }
		}
		public Permissions Permissions
		{
			get { return MaybeGetPermissions(); }
		}
		public override void ExtractProperties()
		{
			if (m_Assembly != null)
			{
				Add(Prop.Visibility, m_Assembly.Visibility ? "On" : "Off");
				Add(Prop.Permission, m_Assembly.PermissionSet.ToString());
				Add(Prop.Owner, m_Assembly.Owner);
			}
			else
			{
				// With no assembly, the same three properties are still added, passed without
				// values, which keeps the property set of the populated branch.
				Add(Prop.Visibility, Prop.Permission, Prop.Owner);
			}
		}
		public override void ExtractExtraSections()
		{
			AddMethodSignatures();
			AddRelatedFiles();
		}
		private static readonly ILog s_Log = LogManager.GetLogger("Extract");                      

		/// <summary>
		/// Shared by all instances; it supplies the temporary paths used for file copies in preview
		/// or non-HTML output.
		/// </summary>
		private static readonly TemporaryFileManager s_TemporaryFileManager = new TemporaryFileManager("SD_", "");

		private readonly ClrAssembly m_Assembly;

		/// <summary>
		/// Reflecting exported types can throw, for example when a dependent type cannot be
		/// resolved. The error is logged and an empty list is returned, so the listing shows no
		/// types.
		/// </summary>
		private static IEnumerable<Type> GetAssemblyExportedTypes(Assembly ass)
		{
			try
			{
				return ass.GetExportedTypes();
			}
			catch (Exception e)
			{
				s_Log.Error("failed to get exported types", e);
				return new List<Type>();
			}
		}
		/// <summary>
		/// Formats a method as return type, name and comma-separated typed parameters. For example,
		/// int Add(int a, int b) becomes "Int32 Add(Int32 a , Int32 b)". The count tracks whether a
		/// separator is needed before each parameter.
		/// </summary>
		private static string OutputMethod(MethodInfo info)
		{
			var count = 0;
			var ret = Param2String(info.ReturnParameter, false);
			ret += " " + info.Name + "(";
			foreach (var param in info.GetParameters())
			{
				if (count > 0)
				{
					ret += " , ";
				}
				ret += Param2String(param, true);
				count++;
			}
			ret += ")";
			return ret;
		}

		/// <summary>
		/// Types in the System namespace are shown by short name and all others by full name, so
		/// System.String gives "String" but System.IO.Stream keeps its namespace. includeVar
		/// appends the parameter name, which the return parameter omits.
		/// </summary>
		private static string Param2String(ParameterInfo info, bool includeVar)
		{
			var returnString = info.ParameterType.FullName;
			if (info.ParameterType.Namespace == "System")
			{
				returnString = info.ParameterType.Name;
			}
			var ret = returnString;
			if (includeVar)
				ret += " " + info.Name;
			return ret;
		}

		private void AddMethodSignatures()
		{
			// The section is opened and closed even when there is no assembly or no file matches.
			BeginSection(Sections.MethodSignatures);
			if (m_Assembly != null)
			{
				foreach (ClrFile file in m_Assembly.Files)
				{
					// Only files whose lowercased base name is a prefix of the assembly's CLR name
					// are reflected. For example, "MyLib.dll" gives "mylib", which matches a CLR
					// name starting "mylib" but not one starting "MyLib", since StartsWith is
					// case-sensitive.
					var classname = Path.GetFileNameWithoutExtension(file.Name).ToLower();
					if (m_Assembly.CLRName.StartsWith(classname))
					{
						Assembly ass;
						try
						{
							// Files that cannot be loaded as assemblies are skipped without
							// output.
							ass = Assembly.Load(file.Contents);
						}
						catch
						{
							continue;
						}
						// The listing is built in a StringBuilder and added only at the end, so a
						// FileNotFoundException during reflection drops this file's listing
						// entirely rather than emitting part of it.
						try
						{
							// The Code tag is closed in finally so the tag structure stays
							// balanced even if reflection throws.
							Begin(Tags.Code);
							var builder = new StringBuilder();
							var extAss = ass.GetReferencedAssemblies();
							builder.AppendFormat(".NET Version {0}\n", ass.ImageRuntimeVersion);
							foreach (var refAss in extAss)
							{
								// mscorlib is left out of the reference list; every other
								// referenced assembly is printed as a using line.
								if (refAss.Name != "mscorlib")
									builder.AppendFormat("using \"{0}\"\n", refAss.Name);
							}
							builder.Append("\n");
							foreach (Type t in GetAssemblyExportedTypes(ass))
							{
								if (t.IsClass)
								{
									builder.AppendFormat("class {0} ", t.FullName);
								}
								else if (t.IsValueType)
								{
									// Enums are value types, so they also print as struct.
									builder.AppendFormat("struct {0} ", t.FullName);
								}
								// Interfaces are listed first, then the base type after a comma;
								// for example, a class implementing IDisposable gives ":
								// System.IDisposable, System.Object". Append writes each type's
								// ToString form.
								if (t.GetInterfaces().Length != 0 || t.BaseType != null)
								{
									var cursor = 0;
									builder.AppendFormat(": ");
									foreach (var intf in t.GetInterfaces())
									{
										if (cursor > 0)
										{
											builder.AppendFormat(", ");
										}
										builder.Append(intf);
										cursor++;
									}
									if (cursor > 0) builder.Append(", ");
									if (t.BaseType != null) builder.Append(t.BaseType);
								}
								builder.Append("\n{\n");
								// GetMethods returns public instance and static methods including
								// inherited ones, so members such as ToString and property
								// accessors also appear.
								foreach (var method in t.GetMethods())
								{
									builder.AppendFormat("    {0};\n", OutputMethod(method));
								}
								builder.Append("}\n");
							}
							builder.Append("\n");
							AddRun(builder.ToString());
						}
						catch (FileNotFoundException)
						{
						}
						finally
						{
							End(Tags.Code);
						}
					}
				}
			}
			EndSection();
		}

		private void AddRelatedFiles()
		{
			BeginSection(Sections.RelatedFiles);
			if (m_Assembly != null)
			{
				foreach (ClrFile file in m_Assembly.Files)
				{
					// Each stored file gets a .dll extension unless it already has one in any
					// case, so "MyLib" becomes "MyLib.dll" while "MyLib.DLL" is kept.
					var newFileName = Path.GetFileName(file.Name);
					var ext = Path.GetExtension(newFileName);
					if (ext == null || !ext.Equals(".dll", StringComparison.InvariantCultureIgnoreCase))
					{
						newFileName += ".dll";
					}
					string path;
					string href;
					// Preview or non-HTML output writes to a fresh temporary file and links to it
					// directly. HTML output writes under the documentation folder and links by a
					// path relative to this page's root.
					if (IsPreview || (!IsHtml))
					{
						// Substring drops the leading dot, so the temporary file manager is given
						// "dll".
						path = s_TemporaryFileManager.GetNewTempFile(Path.GetExtension(newFileName).Substring(".".Length));
						href = path;
					}
					else
					{
						var relativePath = GeneratePathFromRoot(m_Assembly, newFileName);
						path = Path.Combine(RenderContext.PathToGenerateDocumentation, relativePath);
						href = Path.Combine(Node.PathToRoot, relativePath);
					}
					href = HTMLHelper.Path2URL(href);
					// If Contents is null, the Write below throws inside the try, so the link is
					// cleared and Length is left empty.
					var buffer = file.Contents;
					try
					{
						var dir = Path.GetDirectoryName(path);
						// The target folder may not exist yet in either branch.
						if (!Directory.Exists(dir))
						{
							Directory.CreateDirectory(dir);
						}
						using (Stream newFile = File.Create(path))
						{
							newFile.Write(buffer, 0, buffer.Length);
							newFile.Close();
						}
					}
					catch (Exception e)
					{
						s_Log.Error("Problem saving assembly file", e);
						// A failed write keeps the row but drops the link target.
						href = null;
					}
					// One attribute table is added per file: the link, the original stored name
					// and the byte length.
					Begin(Tags.AttributeTable);
					Add(Prop.File, LinkToExternal(href, Run(newFileName)));
					Add(Prop.OriginalFileName, file.Name);
					Add(Prop.Length, buffer == null ? null : buffer.Length.ToString());
					End();
				}
			}
			EndSection();
		}
    }
}
