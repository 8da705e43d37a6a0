using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Telbeno.Zalsatia.TaskPane.Tests")]
