/*
 * A TypeConverter that answers false to every CanConvertFrom and CanConvertTo query, whatever the
 * context or type.
 */
using System;
using System.ComponentModel;

namespace BririRel.Model.TypeConverters
{
    class ServersConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return false;
        }
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            return false;
        }
    }
}
