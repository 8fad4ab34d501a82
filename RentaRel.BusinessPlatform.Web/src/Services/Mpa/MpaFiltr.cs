/*
 * Serializable filter data: a single id, an id array, a name and a type Guid.
 */
using System;

namespace RentaRel.BusinessPlatform.Web.Services.Mpa;

[Serializable]
public class MpaFiltr
{
    public int Id { get; set; }
    public int[] IdArray { get; set; }
    public string Name { get; set; }
    public Guid TypeMpa { get; set; }
}
