/*
 * Builds one shared object factory the first time Instance is read, with each registered name
 * string paired to a delegate that turns an IObjectSource into the matching domain or property
 * object. All registration happens inside a static constructor, so callers get a factory that
 * already holds every entry below.
 */
using ValbeLia.ObdeVo.Domain.Model;
using ValbeLia.ObdeVo.Domain.ModelEntities;
using ValbeLia.ObdeVo.Domain.ModelProperties;
using ValbeLia.ObdeVo.Framework;

namespace ValbeLia.ObdeVo.Domain
{
    public class CoreObjectFactory
    {
        /// <summary>
        /// Reading this property is what first touches SingletonHelper and runs its static
        /// constructor; every later read returns that same factory.
        /// </summary>
        public static IObjectFactory Instance { get { return SingletonHelper.instance; }}

        /// <summary>
        /// The nested class delays building and filling the factory until Instance is needed, and
        /// the runtime runs a static constructor once per type, so all threads see one fully
        /// registered factory.
        /// </summary>
        static class SingletonHelper
        {
            internal static readonly ObjectFactory instance;

            static SingletonHelper()
            {
                // The factory exists before any Add call, and each name passed below equals the
                // class it builds; for example "Hertz" maps to a delegate returning new Hertz(d).
                instance = new ObjectFactory();

                instance.Add<ShortText>("ShortText",
                        delegate(IObjectSource d) { return new ShortText(d); });

                instance.Add<Hertz>("Hertz",
                delegate(IObjectSource d) { return new Hertz(d); });

                instance.Add<Option>("Option",
                            delegate(IObjectSource objectSource) { return new Option(objectSource); });

                instance.Add<Facility>("Facility",
                            delegate(IObjectSource objectSource) { return new Facility(objectSource); });

                instance.Add<GeneralSessionInfo>("GeneralSessionInfo",
                            delegate(IObjectSource objectSource) { return new GeneralSessionInfo(objectSource); });

                instance.Add<ClinicalSessionInfo>("ClinicalSessionInfo",
                            delegate(IObjectSource objectSource) { return new ClinicalSessionInfo(objectSource); });

                instance.Add<UserDefinedFieldData>("UserDefinedFieldData",
                    delegate(IObjectSource objectSource) { return new UserDefinedFieldData(objectSource); });

                instance.Add<FieldLabel>("FieldLabel",
                    delegate(IObjectSource objectSource) { return new FieldLabel(objectSource); });

                instance.Add<UserDefinedFieldLabel>("UserDefinedFieldLabel",
                    delegate(IObjectSource objectSource) { return new UserDefinedFieldLabel(objectSource); });
            }
        }
    }
}
