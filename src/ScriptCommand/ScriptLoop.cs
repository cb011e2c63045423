using UnityEngine;

namespace ScriptCommand
{
}
