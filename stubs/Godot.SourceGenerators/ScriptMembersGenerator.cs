// Stand-in for the Godot engine's C# source generator, for the build of src/ on stubs/GodotSharp.
// For each partial class deriving from Godot.GodotObject it writes the nested SignalName (one per
// [Signal] delegate XEventHandler, named X) and PropertyName (one per field and property) classes,
// and an event X of that delegate type whose handlers EmitSignal calls.
using System.Linq;
using System.Text;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;

namespace Godot.SourceGenerators
{
    [Generator]
    public class ScriptMembersGenerator : IIncrementalGenerator
    {
        public void Initialize(IncrementalGeneratorInitializationContext context)
        {
            var classes = context.SyntaxProvider.CreateSyntaxProvider(
                (node, _) => node is ClassDeclarationSyntax c && c.Modifiers.Any(SyntaxKind.PartialKeyword),
                (syntax, _) => syntax.SemanticModel.GetDeclaredSymbol((ClassDeclarationSyntax)syntax.Node) as INamedTypeSymbol)
                .Where(symbol => symbol != null && DerivesFromGodotObject(symbol))
                .Collect();

            context.RegisterSourceOutput(classes, (output, symbols) =>
            {
                foreach (var symbol in symbols.Distinct<INamedTypeSymbol>(SymbolEqualityComparer.Default))
                {
                    output.AddSource(symbol.ToDisplayString().Replace('.', '_') + ".g.cs", Generate(symbol));
                }
            });
        }

        private static bool DerivesFromGodotObject(INamedTypeSymbol symbol)
        {
            for (var type = symbol.BaseType; type != null; type = type.BaseType)
            {
                if (type.ToDisplayString() == "Godot.GodotObject")
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Only SignalName, PropertyName and the signal events are written. Godot's own generators
        /// also write MethodName and the members through which the engine invokes methods and gets
        /// and sets properties.
        /// </summary>
        private static string Generate(INamedTypeSymbol symbol)
        {
            var baseType = symbol.BaseType.ToDisplayString(SymbolDisplayFormat.FullyQualifiedFormat);
            var signals = symbol.GetTypeMembers()
                .Where(t => t.TypeKind == TypeKind.Delegate && t.Name.EndsWith("EventHandler")
                    && t.GetAttributes().Any(a => a.AttributeClass?.ToDisplayString() == "Godot.SignalAttribute"))
                .Select(t => t.Name.Substring(0, t.Name.Length - "EventHandler".Length))
                .ToList();
            var properties = symbol.GetMembers()
                .Where(m => !m.IsImplicitlyDeclared && (m is IFieldSymbol || m is IPropertySymbol))
                .Select(m => m.Name)
                .ToList();

            var code = new StringBuilder("#nullable disable\n");
            if (!symbol.ContainingNamespace.IsGlobalNamespace)
                code.Append("namespace ").Append(symbol.ContainingNamespace.ToDisplayString()).Append(";\n");
            code.Append("partial class ").Append(symbol.Name).Append("\n{\n");
            code.Append("    public new class SignalName : ").Append(baseType).Append(".SignalName\n    {\n");
            foreach (var signal in signals)
                code.Append($"        public static readonly global::Godot.StringName {signal} = \"{signal}\";\n");
            code.Append("    }\n");
            code.Append("    public new class PropertyName : ").Append(baseType).Append(".PropertyName\n    {\n");
            foreach (var property in properties)
                code.Append($"        public static readonly global::Godot.StringName {property} = \"{property}\";\n");
            code.Append("    }\n");
            foreach (var signal in signals)
            {
                code.Append($"    public event {signal}EventHandler {signal}\n    {{\n");
                code.Append($"        add => AddSignalHandler(SignalName.{signal}, value);\n");
                code.Append($"        remove => RemoveSignalHandler(SignalName.{signal}, value);\n    }}\n");
            }
            return code.Append("}\n").ToString();
        }
    }
}
