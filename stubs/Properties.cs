// Lets the tests (and only they) reach the stand-ins' test-only members, such as a paid billing answer.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Game.Tests")]
