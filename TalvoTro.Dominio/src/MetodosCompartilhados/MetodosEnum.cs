/*
 * Extension returning the DescriptionAttribute text of an enum value, or its name when absent.
 */
using System;
using System.ComponentModel;
using System.Linq;

namespace TalvoTro.Dominio.MetodosCompartilhados
{
    public static class MetodosEnum
    {
        // Obter a descrição do Enum
        public static string ObterDescricaoEnum(this Enum value)
        {
            // Looks up the field named by ToString; e.g. CODIGO_200 without the attribute yields
            // "CODIGO_200".
            return value.GetType().GetField(value.ToString())
                .GetCustomAttributes(typeof(DescriptionAttribute), false)
                .SingleOrDefault() is DescriptionAttribute attribute ? attribute.Description
                : value.ToString();
        }
    }
}
