using UnityEngine;

namespace DRAVATRO.ApplicationSetting
{
}
