/*
 * Describes the plugin assembly to Grasshopper through GH_AssemblyInfo overrides: its name, icon,
 * description, identifying Guid and author details.
 */
using System;
using System.Drawing;
using Grasshopper.Kernel;

namespace norneVik.Rhino.SnappingGecko
{
  public class SnappingGeckoInfo : GH_AssemblyInfo
  {
    public override string Name
    {
      get { return "SnappingGecko"; }
    }

    public override Bitmap Icon
    {
      get { return Properties.Resources.SG_Icon; }
    }

    public override string Description
    {
      get { return "Provides object snapping functionality inside Grasshopper"; }
    }

    public override Guid Id
    {
      // A new Guid is parsed on each get, but the constant string makes the Id the same on every
      // call.
      get { return new Guid("{a4352e29-7fcf-4459-a1c8-333bbdfe445d}"); }
    }

    public override string AuthorName
    {
      get { return "Example Studio"; }
    }

    public override string AuthorContact
    {
      get { return "contact@studio.example"; }
    }
  }
}
