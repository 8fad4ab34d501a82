/*
 * Commands for a service manager, numbered implicitly in declaration order from Unknown (0)
 * through Application, Install, UnInstall and Start to Stop (5).
 */
using System;
using System.ComponentModel.Composition;
using System.ComponentModel.DataAnnotations;
using System.ServiceProcess;
using System.Windows;

using RentaRel.Framework.Collections;
using RentaRel.Framework.ComponentModel.DataAnnotations;
using RentaRel.Framework.ComponentModel.DynamicAttributes;
using RentaRel.Framework.Security;

namespace RentaRel.Framework.Environment
{
    public enum ServiceManagerCommand
    {
        Unknown,
        Application,
        Install,
        UnInstall,
        Start,
        Stop
    }
}
