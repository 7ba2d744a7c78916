/*
 * Holds build metadata in static fields, filled once by the static constructor before first use,
 * plus a helper that reports whether the code runs inside the Unity editor.
 */
using System;
using System.Runtime.CompilerServices;
using UnityEngine;

public class CDralaviaAppInfo
{
    static CDralaviaAppInfo()
    {
        GeneratedByBuildScript = true;
        // Built from a raw tick count and marked UTC, so no local time zone conversion is applied.
        BuildDate = new DateTime(635985814300000000L, DateTimeKind.Utc);
        BuildMachineNode = "BuildServerWin8";
        BuildMachineSystem = "Windows";
        BuildMachineRelease = "8";
        BuildMachineVersion = "6.2.9200";

        BuildNumber = "---";
    }

    public static bool GeneratedByBuildScript;

    public static DateTime BuildDate;
    public static string BuildMachineNode;
    public static string BuildMachineSystem;
    public static string BuildMachineRelease;
    public static string BuildMachineVersion;
    public static string BuildNumber;

    public static bool IsInEditor()
    {
        return Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.OSXEditor;
    }
}
