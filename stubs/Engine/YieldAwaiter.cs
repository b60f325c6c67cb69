// Stand-in for the awaiter of Unity yield instructions: `await new WaitForEndOfFrame()` continues when a coroutine yielding it would.
using System;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public static class YieldInstructionAwaiterExtensions
    {
        public static YieldAwaiter GetAwaiter(this YieldInstruction instruction) => new YieldAwaiter(instruction);
    }

    public readonly struct YieldAwaiter : INotifyCompletion
    {
        readonly object instruction;
        internal YieldAwaiter(object instruction) { this.instruction = instruction; }
        public bool IsCompleted => instruction is Coroutine c && c.done || instruction is AsyncOperation op && op.isDone;
        public void OnCompleted(Action continuation) => Engine.AwaitInstruction(instruction, continuation);
        public void GetResult() { }
    }
}
