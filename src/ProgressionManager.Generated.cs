/*
 * Exposes a build version string as a static field readable from anywhere.
 */
using UnityEngine;
using System;

public static class SvnVersion
{
    public static string Version = "123456";
}
