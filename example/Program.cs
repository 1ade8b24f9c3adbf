using System;

// The play-through comes with its own issue.
Console.WriteLine("The example's play-through is not written yet.");
