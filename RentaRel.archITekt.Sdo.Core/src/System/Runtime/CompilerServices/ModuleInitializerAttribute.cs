namespace System.Runtime.CompilerServices;

/// <summary>Used to indicate to the compiler that a method should be called in its containing module's initializer.</summary>
/// <remarks>
/// When one or more valid methods are annotated with this attribute, the compiler will emit a module initializer which calls each of the annotated methods.
/// The method should be `static` and parameterless, `void`-returning, not generic or virtual, and be accessible from the module in which it's declared.
/// TargetAttribute: `[global::System.AttributeUsage(global::System.AttributeTargets.Method, AllowMultiple = false)]`
/// </remarks>
[AttributeUsage(AttributeTargets.Method, AllowMultiple = false)]
#pragma warning disable SA1649
#pragma warning disable SA1402
#pragma warning disable SA1200
#pragma warning disable CS1591
#pragma warning disable IDE0040
internal sealed class ModuleInitializerAttribute : Attribute;
